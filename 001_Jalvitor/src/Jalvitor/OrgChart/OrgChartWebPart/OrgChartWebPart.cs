/*
 * A SharePoint web part that, during init, makes sure the page has a Telerik RadAjaxManager and
 * then builds its child controls. For its child it loads the org chart user control from the
 * control templates folder. It gives that control a fixed ID and passes the web part's own ID as
 * the control's config key.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebPartPages;
using Jalvitor.OrgChart.Configuration;
using Jalvitor.OrgChart.ControlTemplates.OrgChart;
using Jalvitor.OrgChart.Links;
using Jalvitor.OrgChart.Utils;
using Telerik.Web.UI;


namespace Jalvitor.OrgChart.OrgChartWebPart
{
    [ToolboxItemAttribute(false)]
    public class OrgChartWebPart : Microsoft.SharePoint.WebPartPages.WebPart
    {
        private const string WrapperClass = "plum-org-chart-wp";

        public OrgChartWebPart()
        {
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // The AJAX manager is set up before EnsureChildControls, so it is already in the form
            // when the org chart control is loaded and added.
            SetUpAjaxManagerOnPage();
            EnsureChildControls();
        }

        protected override void CreateChildControls()
        {
            UpdateCss();

            base.CreateChildControls();

            var obj = (OrgChartControl)Page.LoadControl(ControlPathResolver.Resolve("~/_CONTROLTEMPLATES/15/Jalvitor.OrgChart/Jalvitor.OrgChart/OrgChart/OrgChartControl.ascx"));
            obj.ID = "plum-org-chart-wp-control";
            // The web part's own ID becomes the control's config key, so each web part instance on
            // a page supplies a different key.
            obj.ConfigKey = ID;
            Controls.Add(obj);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
        }

        protected void SetUpAjaxManagerOnPage()
        {
            var obj = new RadAjaxManager();

            RadAjaxManager ajaxManager = RadAjaxManager.GetCurrent(Page);
            // A new manager is inserted only when GetCurrent finds none. It goes at the start of
            // the form and is recorded in Page.Items under its type. When a manager already
            // exists, the instance created above is simply discarded.
            if (ajaxManager == null)
            {
                this.Page.Form.Controls.AddAt(0, obj);
                this.Page.Items.Add(typeof(RadAjaxManager), obj);
            }
        }

        private void UpdateCss()
        {
            this.CssClass = WrapperClass;
            // The padding uses !important so it wins over other CSS rules that set padding on this
            // element.
            Style.Add("padding", "10px !important");
        }
    }
}
