// Stands in for SharePoint 2013's page classes, web controls, web part base and .svc host factory as plain ASP.NET and WCF ones.
using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using System.Web.Compilation;
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    public class LayoutsPageBase : Page
    {
    }

    /// <summary>Renders a stylesheet link to Name.</summary>
    public class CssRegistration : Control
    {
        public string Name { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            if (!string.IsNullOrEmpty(Name))
            {
                writer.Write("<link rel=\"stylesheet\" type=\"text/css\" href=\"{0}\" />", System.Web.HttpUtility.HtmlAttributeEncode(ResolveName(this, Name)));
            }
        }

        /// <summary>A "~/" name is resolved against the application; any other is used as written.</summary>
        internal static string ResolveName(Control control, string name)
        {
            return name.StartsWith("~", StringComparison.Ordinal) ? control.ResolveUrl(name) : name;
        }
    }

    /// <summary>Renders a script element loading Name.</summary>
    public class ScriptLink : Control
    {
        public string Name { get; set; }

        public bool Localizable { get; set; }

        public bool LoadAfterUI { get; set; }

        public bool OnDemand { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            if (!string.IsNullOrEmpty(Name))
            {
                writer.Write("<script type=\"text/javascript\" src=\"{0}\"></script>", System.Web.HttpUtility.HtmlAttributeEncode(CssRegistration.ResolveName(this, Name)));
            }
        }
    }

    /// <summary>Renders the request digest hidden field with a value made for this request.</summary>
    public class FormDigest : Control
    {
        protected override void Render(HtmlTextWriter writer)
        {
            string digest = "0x" + Guid.NewGuid().ToString("N").ToUpperInvariant() + "," + DateTime.UtcNow.ToString("dd MMM yyyy HH:mm:ss -0000", System.Globalization.CultureInfo.InvariantCulture);
            writer.Write("<input type=\"hidden\" name=\"__REQUESTDIGEST\" id=\"__REQUESTDIGEST\" value=\"{0}\" />", digest);
        }
    }
}

namespace Microsoft.SharePoint.WebPartPages
{
    /// <summary>A web part that also works as a plain control on an ordinary page.</summary>
    public class WebPart : System.Web.UI.WebControls.WebParts.WebPart
    {
        // Mono's Part.Direction is not implemented; a panel reads it when it renders.
        public override System.Web.UI.WebControls.ContentDirection Direction { get; set; }

        public override void DataBind()
        {
            // Mono's Part.DataBind is not implemented; bind as Control.DataBind does.
            OnDataBinding(EventArgs.Empty);
            EnsureChildControls();
            DataBindChildren();
        }
    }
}

namespace Microsoft.SharePoint.Client.Services
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BasicHttpBindingServiceMetadataExchangeEndpointAttribute : Attribute
    {
    }

    /// <summary>Hosts a .svc service as a REST (web HTTP) service.</summary>
    public class MultipleBaseAddressWebServiceHostFactory : ServiceHostFactory
    {
        /// <summary>Mono passes the service type's full name; its base class does not resolve it.</summary>
        public override ServiceHostBase CreateServiceHost(string constructorString, Uri[] baseAddresses)
        {
            Type serviceType = Type.GetType(constructorString)
                ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(constructorString)).FirstOrDefault(t => t != null)
                ?? BuildManager.GetType(constructorString, true);
            return CreateServiceHost(serviceType, baseAddresses);
        }

        protected override ServiceHost CreateServiceHost(Type serviceType, Uri[] baseAddresses)
        {
            return new WebServiceHost(serviceType, baseAddresses);
        }
    }
}
