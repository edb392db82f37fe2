/*
 * Code-behind for a page that edits one org chart item's fields. The first load reads the item id
 * and configuration key from the request, loads the item through a lazily created data provider
 * and binds its editable fields to a repeater of text boxes. On update, the text boxes are copied
 * onto a freshly loaded item, which is validated and saved, and the client is then asked to close
 * the dialog.
 */
using Jalvitor.OrgChart.Validation;
using System;
using System.Linq;
using System.Text;
using System.Web;
using Microsoft.SharePoint.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Jalvitor.OrgChart.Model;
using Jalvitor.OrgChart.Configuration;
using Jalvitor.OrgChart.Utils;
using OrgChartCaching;
using OrgChartData;
using DataProviders;

namespace Jalvitor.OrgChart.Pages
{
    public class EditPersonPage : LayoutsPageBase
    {
        private const string ItemIdParameter = "ID";
        private const string ConfigKeyParameter = "ConfigKey";

        protected CssRegistration orgchart;
        protected ScriptLink jquery_js;
        protected ScriptLink orgchart_js;
        protected Repeater FieldsRepeater;
        protected HtmlGenericControl ErrorContainer;
        protected Literal ErrorMessage;
        protected Button UpdateButton;

        /// <summary>
        /// Read from the request on each access; it selects the stored configuration the provider
        /// is built from.
        /// </summary>
        private String ConfigKey => Page.Request[ConfigKeyParameter];

        private ConfigurationStore mConfigurationStore;

        private IOrgChartDataProvider mDataProvider;

        /// <summary>
        /// Built on first use and reused for the rest of this page instance, so one request shares
        /// one provider.
        /// </summary>
        private IOrgChartDataProvider DataProvider
        {
            get
            {
                if(mDataProvider != null)
                    return mDataProvider;
                OrgChartConfiguration config = mConfigurationStore.LoadConfiguration(ConfigKey);
                mDataProvider = DataProviderFactory.Create(config);
                return mDataProvider;
            }
        }

        private string ItemId
        {
            get
            {
                if (Page.Request[ItemIdParameter] != null)
                    return Page.Request[ItemIdParameter].Replace('_', '\\');
                throw new ArgumentException("ID parameter is not defined.");
            }
        }

        public EditPersonPage()
        {
            mConfigurationStore = new ConfigurationStore();
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (!Page.IsPostBack)
                    // If it is the first page load, we get the item and show the form
                {
                    ShowEditForm();
                }
            }
            catch (Exception ex)
            {
                // Any failure on first load hides the update button and shows a generic message,
                // not the exception text.
                Logger.LogError("The error occurred when trying to process HTTP request.", ex);
                UpdateButton.Visible = false;
                ShowError("The error occurred when trying to process HTTP request.");
            }
        }

        protected void OnUpdateButtonClick(object sender, System.EventArgs e)
        {
            // Validation runs before saving; a failure in either shows its own error and leaves
            // the dialog open.
            if (!ValidateFields()) 
                return;
            if (!SaveItem()) 
                return;
            // Close dialog
            Page.ClientScript.RegisterStartupScript(GetType(), "Close dialog", "closePopup();", true);
        }

        private OrgChartItem SetValues()
        {
            // Loads a fresh copy of the item, so fields without a text box keep their stored
            // values.
            OrgChartItem item = DataProvider.GetOrgChartItemById(ItemId);
            foreach (RepeaterItem field in FieldsRepeater.Items)
            {
                var textBox = (TextBox)field.FindControl("FieldControl");
                // Each text box must carry an ItemName attribute naming its item field; the cast
                // throws for any other control.
                var itemName = textBox.Attributes["ItemName"];
                item[itemName].Value = textBox.Text;
            }
            return item;
        }

        private bool SaveItem()
        {
            try
            {
                OrgChartItem item = SetValues();
                DataProvider.UpdatePerson(item);
                return true;
            }
            catch (Exception ex)
            {
                // Provider or mapping failures are logged and reported on the page rather than
                // rethrown, so the click handler can stop.
                const string error = "Failed to update orgchart item";
                Logger.LogError(error, ex);
                ShowError(error);
                return false;
            }

        }

        private void ShowError(string textError)
        {
            ErrorMessage.Text = HttpUtility.HtmlEncode(textError);
            ErrorContainer.Visible = true;
        }

        private bool ValidateFields()
        {
            var item = SetValues();
            var validationResult = item.ValidateFields();
            if (validationResult.Count() > 0)
            {
                var builder = new StringBuilder();
                // Joins the messages with newlines and no trailing separator: messages A and B
                // give "A\nB".
                var showBreakLine = true;
                foreach (var resultMessage in validationResult.Select(e => e.ResultMessage))
                {
                    if (showBreakLine)
                    {
                        showBreakLine = false;
                    }
                    else
                    {
                        builder.Append("\n");
                    }
                    builder.Append(resultMessage);
                }
                ShowError(builder.ToString());
                return false;
            }
            return true;
        }

        private void ShowEditForm()
        {
            OrgChartItem item = DataProvider.GetOrgChartItemById(ItemId);
            // A missing item is reported and the update button hidden, since there is nothing to
            // save.
            if (item == null)
            {
                var errorMessage = $"Specified item with ID='{ItemId}' was not found in orgchart.";
                Logger.LogError(errorMessage);
                UpdateButton.Visible = false;
                ShowError(errorMessage);
            }
            else
                
            {
                // Only fields whose mapping allows editing are bound, which limits the fields
                // SetValues later overwrites.
                FieldsRepeater.DataSource = item.FieldValues.Where(e => e.FieldMapping.ShowInEditForm);
                FieldsRepeater.DataBind();
            }
        }
    }
}
