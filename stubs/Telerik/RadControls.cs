// Stands in for Telerik.Web.UI's Ajax, window and skin controls: plain ASP.NET containers and links.
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public class AjaxSettingsCollection : List<KeyValuePair<Control, Control>>
    {
        public void AddAjaxSetting(Control ajaxifiedControl, Control updatedControl, RadAjaxLoadingPanel loadingPanel)
        {
            Add(new KeyValuePair<Control, Control>(ajaxifiedControl, updatedControl));
        }
    }

    public class RadAjaxManager : Control
    {
        public RadAjaxManager()
        {
            AjaxSettings = new AjaxSettingsCollection();
        }

        public AjaxSettingsCollection AjaxSettings { get; private set; }

        /// <summary>
        /// The manager recorded in the page's items under its type, or null.
        /// </summary>
        public static RadAjaxManager GetCurrent(Page page)
        {
            return page.Items[typeof(RadAjaxManager)] as RadAjaxManager;
        }

        protected override void Render(HtmlTextWriter writer)
        {
        }
    }

    public class RadAjaxPanel : Panel
    {
    }

    public class RadAjaxLoadingPanel : Panel
    {
        public string Skin { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
        }
    }

    public class RadWindow : WebControl
    {
        public string NavigateUrl { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            writer.AddAttribute(HtmlTextWriterAttribute.Href, NavigateUrl ?? string.Empty);
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "RadWindow");
            writer.RenderBeginTag(HtmlTextWriterTag.A);
            writer.RenderEndTag();
        }
    }

    public class RadSkinManager : Control
    {
        public string Skin { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
        }
    }

    public class RadScriptBlock : Control
    {
    }
}
