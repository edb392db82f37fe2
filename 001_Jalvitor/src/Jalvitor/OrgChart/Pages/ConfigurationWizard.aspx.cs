/*
 * Code-behind for a layouts page. On every load it writes JavaScript globals for client scripts:
 * the site and web URLs, whether the farm is SharePoint Online, and the configuration key from the
 * request. The protected fields are declared for the page's style, script and form digest
 * controls.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using ProductCheck;
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Jalvitor.OrgChart.Pages
{
    public class ConfigurationWizard : LayoutsPageBase
    {
        protected CssRegistration codemirror_css;
        protected CssRegistration jquery_ui_custom_css;
        protected CssRegistration smart_wizard_css;
        protected CssRegistration orgchart_css;
        protected ScriptLink jquery_js;
        protected ScriptLink jquery_ui_custom_js;
        protected ScriptLink handlebars_js;
        protected ScriptLink orgchart_js;
        protected ScriptLink configwizard_orgchart_js;
        protected ScriptLink jquery_smartWizard_js;
        protected ScriptLink codemirror_js;
        protected ScriptLink css_js;
        protected ScriptLink sql_js;
        protected FormDigest FormDigest1;

        private const string CONFIG_KEY = "ConfigKey";

        protected void Page_Load(object sender, EventArgs e)
        {
            SetupAspForm();
        }

        private string ConfigKey
        {
            get
            {
                // The Request indexer looks through the query string, form, cookies and server
                // variables, and returns null when none has the key.
                return Page.Request[CONFIG_KEY];
            }
        }

        private void SetupAspForm()
        {
            StringBuilder clientScriptBlock = new StringBuilder();

            // Runs the elevated farm product lookup in FarmProductChecker on every page load.
            bool isOffice365 = FarmProductChecker.GetProductLevel() == FarmProductChecker.ProductLevel.Online;

            clientScriptBlock.Append(String.Format(@"var siteUrl = '{0}';", SPContext.Current.Site.Url));
            clientScriptBlock.Append(String.Format(@"var webUrl = '{0}';", SPContext.Current.Web.Url));
            // Boolean.ToString gives "True" or "False", so it is lowercased to form a valid
            // JavaScript literal.
            clientScriptBlock.Append(String.Format(@"var isSharePointOnline = {0};", isOffice365.ToString().ToLower()));
            // The key is JavaScript-encoded so that quotes in the request value cannot end the
            // string literal.
            clientScriptBlock.Append(String.Format(@"window.configKey = '{0}';", HttpUtility.JavaScriptStringEncode(ConfigKey)));

            // The final true makes ASP.NET add the script tags. The type and key pair means the
            // block is registered only once per page.
            Page.ClientScript.RegisterClientScriptBlock(GetType(), "ConfigurationWizardAspForm", clientScriptBlock.ToString(), true);
        }
    }
}
