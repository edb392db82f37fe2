/*
 * Runs a SharePoint layouts page for adding a person to an org chart, either by creating a new
 * employee from configurable fields or by putting an existing employee under the manager given in
 * the request. The configuration key and parent ID arrive as request parameters; the configuration
 * is loaded lazily and then selects the data provider. On first load a repeater is bound to the
 * field mappings marked for the new form. On save, the chosen mode validates, writes through the
 * provider and closes the window only if every step succeeded. Failures are logged and shown in
 * the error container rather than thrown.
 */
using OrgChartCaching;
using OrgChartData;
using Jalvitor.OrgChart.Resources2;
using DataProviders;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using Jalvitor.OrgChart.Configuration;
using Jalvitor.OrgChart.Model;
using Jalvitor.OrgChart.Utils;
using Jalvitor.OrgChart.Validation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Jalvitor.OrgChart.Pages
{
    /// <summary>
    /// Request-driven page: one configuration and one provider are built per page instance.
    /// </summary>
    public class AddPersonPage : LayoutsPageBase
    {
        private const string ParentIdParamName = "ParentID";
        private const string ExistingEmployeeIdParamName = "ExistingEmployeeId";
        private const string FieldInternalNameParamName = "FieldInternalName";
        private const string ConfigKeyParamName = "ConfigKey";

        protected CssRegistration jquery_ui_custom;
        protected CssRegistration select2;
        protected CssRegistration orgchart;
        protected ScriptLink jquery_js;
        protected ScriptLink jquery_ui_custom_js;
        protected ScriptLink orgchart_js;
        protected ScriptLink select2_min_js;
        protected ScriptLink handlebars_js;

        protected RadioButton Existing;
        protected RadioButton CreateNew;

        protected System.Web.UI.WebControls.Repeater FieldsRepeater;
        protected HtmlGenericControl ErrorContainer;
        protected Literal ErrorMessage;
        protected Button SaveButton;

        private ConfigurationStore m_configurationStore;
        /// <summary>
        /// Cached by DataProvider so the factory runs at most once per request.
        /// </summary>
        private IOrgChartDataProvider m_dataProvider;
        private OrgChartConfiguration m_config;

        public AddPersonPage()
        {
            m_configurationStore = new ConfigurationStore();
        }

        /// <summary>
        /// Built lazily from Config, so the configuration key in the request decides which provider
        /// type is used.
        /// </summary>
        private IOrgChartDataProvider DataProvider
        {
            get
            {
                if (m_dataProvider != null)
                {
                    return m_dataProvider;
                }
                m_dataProvider = DataProviderFactory.Create(Config);
                return m_dataProvider;
            }
        }

        private string ConfigKey
        {
            get
            {
                return Page.Request[ConfigKeyParamName];
            }
        }

        /// <summary>
        /// Loaded on first access from ConfigKey and cached for the rest of the request.
        /// </summary>
        private OrgChartConfiguration Config
        {
            get
            {
                if (m_config == null)
                {
                    m_config = m_configurationStore.LoadConfiguration(ConfigKey);
                }
                return m_config;
            }
        }

        private string ParentID
        {
            get
            {
                if (Page.Request[ParentIdParamName] != null)
                {
                    return Page.Request[ParentIdParamName].Replace('_', '\\');
                }
                return string.Empty;
            }
        }

        private string ExistingEmployeeId
        {
            get
            {
                return Page.Request[ExistingEmployeeIdParamName];
            }
        }

        /// <summary>
        /// Fields are bound only on the first request; on postback the repeater's items are
        /// restored from view state so the entered text survives. The client script block is
        /// registered on every request, including postbacks.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (!Page.IsPostBack)
                {
                    FillFields();
                }
                SetScriptLinksUrls();
            }
            catch (Exception ex)
            {
                Logger.LogError("Error on Load AddPerson page", ex);
                // Hiding the save button stops a half-loaded form from being submitted.
                SaveButton.Visible = false;
                ShowError("Error(s) occurred while loading newform. Please see error logs for details.");
            }
        }

        /// <summary>
        /// The radio button picks the mode. Each branch stops at its first failing step, leaving
        /// the error already shown.
        /// </summary>
        protected void SaveButtonClicked(object sender, EventArgs e)
        {
            if (Existing.Checked)
            {
                if (!ValidateExistingEmployeeId())
                {
                    return;
                }
                if (!InsertItemManagerRelation())
                {
                    return;
                }
            }
            else
            {
                if (!ValidateFields())
                {
                    return;
                }
                if (!AddNewPerson())
                {
                    return;
                }
            }
            // Reached only when validation and the write both succeeded.
            ClientScript.RegisterStartupScript(GetType(), "close", "window.close()", true);
        }

        /// <summary>
        /// The script variables are emitted only when VerifyPayloadHeader(68) returns true.
        /// </summary>
        private void SetScriptLinksUrls()
        {
            if (NativeMemoryHelper.VerifyPayloadHeader(68))
            {
                StringBuilder sb = new StringBuilder();
                bool SPProfilesDataProviderIsUsed = false;
                int UseLocalDataProvider = 0;

                // The flag is true when there is no parent ID or when the provider is SPProfiles.
                // For example, an empty ParentID with a JsonFile provider gives true here and also
                // sets useLocalDataProvider to 1 below.
                if (String.IsNullOrEmpty(ParentID) || Config.DataProviderType == DataProviderType.SPProfiles)
                {
                    SPProfilesDataProviderIsUsed = true;
                }

                if (String.IsNullOrEmpty(ParentID) && Config.DataProviderType == DataProviderType.JsonFile)
                {
                    UseLocalDataProvider = 1;
                }

                sb.Append(String.Format("var SPSiteUrl ='{0}';", SPContext.Current.Site.Url));
                sb.Append(String.Format("var SPWebUrl ='{0}';", SPContext.Current.Web.Url));
                sb.Append(String.Format("var SPProfilesDataProviderIsUsed = {0};", SPProfilesDataProviderIsUsed.ToString().ToLower()));
                sb.Append(String.Format("var useLocalDataProvider = {0};", UseLocalDataProvider));
                // Only the parent ID goes through JavaScriptStringEncode before being placed
                // inside the quoted script literal.
                sb.Append(String.Format("var ParentIDInSPList = '{0}'", HttpUtility.JavaScriptStringEncode(ParentID)));

                Page.ClientScript.RegisterClientScriptBlock(GetType(), "SPSiteUrls", sb.ToString(), true);
            }
        }

        /// <summary>
        /// The duplicate check runs only when the built item has a non-empty ID; an item without an
        /// ID goes straight to the provider. Any exception from lookup or insert is logged, shown,
        /// and reported as false.
        /// </summary>
        private bool AddNewPerson()
        {
            try
            {
                OrgChartItem orgChartItem = GetOrgChartItemFromFields();
                if (!string.IsNullOrEmpty(orgChartItem.ID) && DataProvider.GetOrgChartItemById(orgChartItem.ID) != null)
                {
                    string existsMessage = "An employee with the same ID already exists";
                    Logger.LogError(existsMessage);
                    ShowError(existsMessage);
                    return false;
                }
                DataProvider.AddNewPerson(orgChartItem);
                return true;
            }
            catch (Exception ex)
            {
                string message = "Error(s) occurred while adding an employee. Please see Error Logs for details";
                Logger.LogError(message, ex);
                ShowError(message);
                return false;
            }
        }

        /// <summary>
        /// Passes the selected employee and the parent ID from the request to the provider; the
        /// parent ID may be empty if the parameter was absent.
        /// </summary>
        private bool InsertItemManagerRelation()
        {
            try
            {
                DataProvider.UpdatePersonManager(ExistingEmployeeId, ParentID);
                return true;
            }
            catch (Exception ex)
            {
                string message = "Error(s) occurred while updating relation between employee and manager. Please see Error Logs for details";
                Logger.LogError(message, ex);
                ShowError(message);
                return false;
            }
        }

        /// <summary>
        /// Builds a fresh item from the current textbox values on every call, so ValidateFields and
        /// AddNewPerson each work on their own copy. Each textbox must carry the FieldInternalName
        /// attribute used to look up its mapping.
        /// </summary>
        private OrgChartItem GetOrgChartItemFromFields()
        {
            OrgChartItem orgChartItem = new OrgChartItem();
            foreach (RepeaterItem item in FieldsRepeater.Items)
            {
                System.Web.UI.WebControls.TextBox textbox = (System.Web.UI.WebControls.TextBox)item.FindControl("FieldTextbox");
                string value = textbox.Text;
                string fieldInternalName = textbox.Attributes[FieldInternalNameParamName];
                var fieldMapping = Config.GetFieldMappingByInternalName(fieldInternalName);
                OrgChartFieldValue ofv = new OrgChartFieldValue()
                {
                    FieldMapping = fieldMapping,
                    Value = value
                };
                orgChartItem.FieldValues.Add(ofv);
            }

            // The manager relation is always appended after the form fields, using ParentID even
            // when it is empty.
            orgChartItem.FieldValues.Add(new OrgChartFieldValue()
            {
                FieldMapping = Config.ItemManagerMapping,
                Value = ParentID
            });

            return orgChartItem;
        }

        /// <summary>
        /// The message goes into the literal as given, so markup such as the line breaks added by
        /// ValidateFields is rendered.
        /// </summary>
        private void ShowError(string message)
        {
            ErrorMessage.Text = message;
            ErrorContainer.Visible = true;
        }

        /// <summary>
        /// Validation messages are joined with "&lt;br&gt;" between them; two results "A" and "B"
        /// produce "A&lt;br&gt;B", and a single result has no separator.
        /// </summary>
        private bool ValidateFields()
        {
            OrgChartItem orgChartItem = GetOrgChartItemFromFields();
            IEnumerable<ValidationResult> validationResults = orgChartItem.ValidateFields();
            if (validationResults.Count() > 0)
            {
                StringBuilder sb = new StringBuilder();
                bool isFirstValidationResult = true;
                foreach (var rs in validationResults.Select(e => e.ResultMessage))
                {
                    if (isFirstValidationResult)
                    {
                        isFirstValidationResult = false;
                    }
                    else
                    {
                        sb.Append("<br>");
                    }
                    sb.Append(rs);
                }
                ShowError(sb.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only checks that an existing employee was chosen; it does not check that the ID exists
        /// in the provider.
        /// </summary>
        private bool ValidateExistingEmployeeId()
        {
            if (String.IsNullOrEmpty(ExistingEmployeeId))
            {
                ShowError("Select existing person");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only mappings with ShowInNewForm set to true become textboxes, each starting with an
        /// empty value.
        /// </summary>
        private void FillFields()
        {
            var displayNewFormFieldMappings = Config.FieldsMapping.Where(e => e.ShowInNewForm == true);
            FieldsRepeater.DataSource = GetOrgChartFieldsFromFieldMappings(displayNewFormFieldMappings);
            FieldsRepeater.DataBind();
        }

        private IEnumerable<OrgChartFieldValue> GetOrgChartFieldsFromFieldMappings(IEnumerable<FieldMapping> fieldMappings)
        {
            return fieldMappings.Select(e => new OrgChartFieldValue() { Value = String.Empty, FieldMapping = e });
        }
    }
}
