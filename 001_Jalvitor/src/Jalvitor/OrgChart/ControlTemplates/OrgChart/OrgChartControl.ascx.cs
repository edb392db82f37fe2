/*
 * Renders an organization chart with RadOrgChart for the configuration named by ConfigKey, inside
 * a SharePoint page. Page_Load calls InitOrgChart, which first acts on any client event argument
 * (delete, move, edit mode, cache refresh), then sets up the dialogs, the client script values and
 * the license containers, and finally binds people either as a flat manager tree or as group nodes
 * holding persons. The configuration and data provider are loaded on first use and kept in fields
 * for the rest of the request, while edit mode is kept in ViewState across postbacks. Failures
 * during initialization are logged and shown in an error container that also hides search and
 * switches off the mouse wheel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Telerik.Web.UI;
using DataProviders;
using OrgChartCaching;
using OrgChartData;
using Jalvitor.OrgChart.Properties;
using Jalvitor.OrgChart.Model;
using Jalvitor.OrgChart.Utils;
using Jalvitor.OrgChart.Styling;
using Jalvitor.OrgChart.Configuration;
using System.Web;
using System.Web.Script.Serialization;
using Jalvitor.OrgChart.Exceptions;
using Jalvitor.OrgChart.Links;
using Jalvitor.OrgChart.Extensions;
using OrgChartVersionUpgrade;
using ExpressionExtensions;
using StringExtensions;
using WebControlExtensions;

namespace Jalvitor.OrgChart.ControlTemplates.OrgChart
{
    /// <summary>
    /// The main control responsible for displaying organization chart.
    /// </summary>
    public class OrgChartControl : UserControl
    {
        /// <summary>
        /// Splits client event arguments into parts, as in "deleteId#id" or "replace#a#b"; the id
        /// handlers take the first and last parts.
        /// </summary>
        private const char Separator = '#';
        private const string KeyFieldPrefix = "Jalvitor";
        private const string EventArgumentParam = "__EVENTARGUMENT";
        /// <summary>
        /// Request key whose presence counts toward a cache refresh only together with a
        /// "replaceState#" event; see IsCacheClearNeeded.
        /// </summary>
        private const string RequestParamCacheClear = "OrgChartUsers";
        private const string RequestParamClearCacheId = "ClearCache";
        private const string RequestParamConfigKey = "ConfigKey";
        private const string RequestParamIsZoomEnabled = "IsZoomEnabled";
        private const string RequestParamKeyword = "keyword";
        private const string RequestParamSkin = "Skin";
        /// <summary>
        /// Filled by InitTrialVersionContainers with the remaining trial days and written as HTML
        /// into TrialVersionText.
        /// </summary>
        private const string TrialVersionMessage = "Trial version will expire in {0} days (<a href='https://vendor.example/orgchart/' target='_blank'>Buy</a>)";

        #region Controls
        /// <summary>
        /// Fields bound to controls in the .ascx markup; the page framework assigns them when it
        /// builds the control tree, so they can't be used before then.
        /// </summary>
        protected Microsoft.SharePoint.WebControls.CssRegistration jquery_qtip_css;
        protected Microsoft.SharePoint.WebControls.CssRegistration orgchart_css;
        protected Microsoft.SharePoint.WebControls.CssRegistration jquery_ui_custom_css;
        protected Microsoft.SharePoint.WebControls.ScriptLink jquery_js;
        protected Microsoft.SharePoint.WebControls.ScriptLink dragdivscroll_js;
        protected Microsoft.SharePoint.WebControls.ScriptLink jquery_qtip_js;
        protected Microsoft.SharePoint.WebControls.ScriptLink jquery_ui_custom_js;
        protected Microsoft.SharePoint.WebControls.ScriptLink jquery_wheelevent_js;
        protected Microsoft.SharePoint.WebControls.ScriptLink handlebars_js;
        protected Microsoft.SharePoint.WebControls.ScriptLink extension_orgchart_js;
        protected Microsoft.SharePoint.WebControls.ScriptLink orgchart_js;
        /// <summary>
        /// Receives a single script call from EnableMouseWheel or DisableMouseWheel; whichever of
        /// these runs last in the request wins.
        /// </summary>
        protected Literal IsZoomEnabledLiteral;
        protected Literal DataProviderTypeKey;
        protected RadScriptBlock key;
        protected Literal CustomCss;
        protected RadSkinManager RadSkinManager;
        protected HtmlGenericControl SearchContainer;
        protected Literal TrialVersionText;
        protected HtmlGenericControl RightControlZone;
        protected HtmlAnchor EditModeOnOff;
        protected HtmlAnchor SettingsLink;
        protected RadAjaxLoadingPanel RadAjaxLoadingPanel;
        protected RadAjaxPanel RadAjaxPanel;
        protected RadOrgChart OrganizationChart;
        protected RadWindow EditPersonWindow;
        protected RadWindow AddPersonWindow;
        protected RadWindow ConfigWizardWindow;
        protected HtmlGenericControl TrialExpiredContainer;
        protected HtmlGenericControl ErrorMessageContainer;
        protected Literal InformationMsg;
        protected HtmlGenericControl AddNewItemContainer;
        protected HtmlGenericControl ConfigInitMessage;
        #endregion

        public OrgChartControl()
        {
            // Only the store is created here; the configuration itself is loaded lazily by
            // CurrentConfig once ConfigKey has been set.
            _configurationStore = new ConfigurationStore();
        }

        /// <summary>
        /// Key of the configuration to display.
        /// </summary>
        public string ConfigKey { get; set; }

        #region Properties
        /// <summary>
        /// Indicates whether a data provider has been made for the configuration.
        /// </summary>
        private bool IsDataProviderFound
        {
            get
            {
                // Reading this property builds and caches the provider through GetDataProvider, so
                // even a simple check here can load the configuration.
                return GetDataProvider() != null;
            }
        }

        /// <summary>
        /// Gets a value indicating whether data received from cache must be refreshed.
        /// </summary>
        public bool IsCacheClearNeeded
        {
            get
            {
                // Because && binds tighter than ||, this reads as (the request key is present and
                // a replaceState event was seen) or the flag was set explicitly. For example, a
                // "clearCache" event sets _isCacheClearNeeded and makes this true whatever the
                // request holds.
                return Page.Request[RequestParamCacheClear] != null && _isRequestedCacheClear || _isCacheClearNeeded;
            }
            set
            {
                _isCacheClearNeeded = value;
            }
        }

        private string RequestConfigKey
        {
            get
            {
                // The Request indexer looks through the query string, form, cookies and server
                // variables; a missing value is returned as an empty string rather than null.
                string configKey = Page.Request[RequestParamConfigKey];
                if (string.IsNullOrEmpty(configKey))
                {
                    return string.Empty;
                }
                return configKey;
            }
        }

        private OrgChartConfiguration CurrentConfig
        {
            get
            {
                // Only a non-null result is kept, so when LoadConfiguration returns null, every
                // later access tries to load again.
                if (_orgChartConfig != null)
                    return _orgChartConfig;
                _orgChartConfig = _configurationStore.LoadConfiguration(ConfigKey);
                return _orgChartConfig;
            }
        }

        private readonly ConfigurationStore _configurationStore;
        private OrgChartConfiguration _orgChartConfig;
        private IOrgChartDataProvider _dataProvider;

        private IOrgChartDataProvider GetDataProvider()
        {
            if (_dataProvider != null)
                return _dataProvider;
            // No provider is built without a configuration; a null result isn't cached either, so
            // later calls retry.
            _dataProvider = CurrentConfig != null ? DataProviderFactory.Create(CurrentConfig) : null;
            return _dataProvider;
        }

        private bool _isRequestedCacheClear;
        private bool _isCacheClearNeeded;
        private bool IsEditMode
        {
            get
            {
                // Kept in ViewState so edit mode survives postbacks; defaults to false on the
                // first request or when nothing was stored.
                return ViewState["IsEditMode"] != null ? (bool)ViewState["IsEditMode"] : false;
            }
            set
            {
                ViewState["IsEditMode"] = value;
            }
        }


        #endregion

        #region Event Handlers
        /// <summary>
        /// Disables page caching before initialization.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            // No-cache is set before base initialization so the browser and proxies fetch the
            // chart again instead of showing a stale copy.
            SetPageNoCacheHeader();
            base.OnInit(e);
        }

        /// <summary>
        /// Content display logic.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // Provider exceptions show their own message, while any other exception shows the
                // generic resource message.
                InitOrgChart();
                return;
            }
            catch (OrgChartDataProviderException ex)
            {
                Logger.LogError("DataProvider", ex);
                ShowErrorMessage(ex.Message);
            }
            catch (System.Threading.ThreadAbortException)
            {
                // Response.Redirect ends the request this way (clearing the cache); not an error.
                throw;
            }
            catch (Exception ex)
            {
                Logger.LogError("InitOrgChart", ex);
                ShowErrorMessage();
            }
        }

        private void SetSkin(Skins skin)
        {
            // The loading panel and the chart use the same skin name so they look alike.
            RadAjaxLoadingPanel.Skin = skin.ToString();
            OrganizationChart.Skin = skin.ToString();
        }     
        #endregion

        #region Methods
        private void InitOrgChart()
        {
            // Application state is shared by all requests and users of the application, so each
            // load overwrites this value.
            Application["Logger"] = Logger.TitleInfo;

            // Runs before any later step reads the configuration through CurrentConfig.
            UpgradeHelper.EnsureUpgraded(ConfigKey);
            HideError();
            // Client events are handled before binding, so a delete, move or cache flag takes
            // effect in the data that PopulateOrgChart loads further down.
            InitJqueryEvents();
            InitWizard();
            InitWelcomeMessage();
            
            if (LicenseManager.LicenseInfo.IsTrial)
            {
                Logger.LogInfo("Displaying trial version container.");
                InitTrialVersionContainers();
                // An expired trial stops here: the expired container is visible and the chart is
                // left unbound.
                if (!LicenseManager.LicenseInfo.IsValid)
                    return;
            }

            if (!IsDataProviderFound)
            {
                // Without a provider there is no configuration to draw, so only the setup message
                // is shown.
                ConfigInitMessage.Visible = true;
                return;
            }

            ConfigInitMessage.Visible = false;

            OrganizationChart.EnableCollapsing = CurrentConfig.VisualConfiguration.IsCollapsingEnabled;
            // Keeps the user's expanded and collapsed nodes across postbacks.
            OrganizationChart.PersistExpandCollapseState = true;
            SetSkin(CurrentConfig.VisualConfiguration.GetSkin());

            InitRightControlZone();

            InitMouseWheel();
            EnsureRadAjax();

            // Checked again for non-trial licenses: when the license is invalid, the layout is
            // still prepared but no data is bound.
            if (LicenseManager.LicenseInfo.IsValid)
            {
                if (IsEditMode)
                {
                    // Event subscriptions don't survive postbacks, only the ViewState flag does,
                    // so drag-and-drop is wired again on every request while edit mode is on.
                    InitContainerDragAndDrop();
                }
                PopulateOrgChart();
                DataProviderTypeKey.Text = CurrentConfig.DataProviderType.ToString();
            }
            else
            {
                Logger.LogWarning("Displaying default message about invalid license.");
            }

            // Subscribed again on each load for the same reason as the drop handlers.
            OrganizationChart.DrillDown += OrgChart_DrillDown;
        }

        private void PopulateOrgChart()
        {
            // Data is bound only on postbacks; an initial GET renders the layout without people.
            if (!IsPostBack)
                return;

            if (IsCacheClearNeeded)
            {
                GetDataProvider().EraseCache();
                // Redirecting to the same URL ends the request with a ThreadAbortException, which
                // Page_Load rethrows, so nothing below runs in this request. The follow-up GET
                // isn't a postback and so binds nothing.
                Page.Response.Redirect(Page.Request.Url.ToString());
            }
            // Grouped mode binds groups as nodes with persons as their items; otherwise each
            // person is a node placed under its manager.
            if (CurrentConfig.VisualConfiguration.GatherInGroups)
            {
                GroupsAndPersons groupsAndPersons = GetDataProvider().GetGroupsAndPersons(IsCacheClearNeeded);
                // With no persons, the add-item prompt replaces the chart and binding is skipped.
                if (!ToggleVisibilityByPersonsExistence(groupsAndPersons.Persons))
                    return;
                BindOrgChartGroups(groupsAndPersons);
            }
            else
            {
                Dictionary<string, PersonInfo> persons = GetDataProvider().GetPersons(IsCacheClearNeeded);
                if (!ToggleVisibilityByPersonsExistence(persons))
                    return;
                BindOrgChart(persons);
            }
        }

        /// <summary>
        /// IsDlg=1 asks SharePoint to render each page in dialog form without the site chrome.
        /// </summary>
        private void InitWizard()
        {
            //EditPersonDialog
            EditPersonWindow.NavigateUrl = ControlPathResolver.ResolveUrl("~/_layouts/Jalvitor/OrgChart/Pages/EditPerson.aspx?IsDlg=1");
            //AddPersonDialog
            AddPersonWindow.NavigateUrl = ControlPathResolver.ResolveUrl("~/_layouts/Jalvitor/OrgChart/Pages/AddPerson.aspx?IsDlg=1");
            //ConfigurationSettingsPage
            ConfigWizardWindow.NavigateUrl = ControlPathResolver.ResolveUrl("~/_layouts/Jalvitor/OrgChart/Pages/Configuration/ConfigurationSettings.aspx?IsDlg=1");
        }

        private PersonInfo GetSearchedPerson()
        {
            // Returns the first tree match for the keyword request value, or null when nothing
            // matches.
            return GetDataProvider().FindEmployeesInTree(Page.Request[RequestParamKeyword]).FirstOrDefault();
        }

        /// <summary>
        /// Emits the client globals appWebUrl, hostWebUrl, configKey and maxVisibleLevels as one
        /// script block registered under the key "InitValues". maxVisibleLevels falls back to 0 and
        /// the custom CSS to empty when no provider exists.
        /// </summary>
        private void InitWelcomeMessage()
        {
            var jsString = new StringBuilder();
            jsString.Append(string.Format("\nvar appWebUrl = \"{0}\";", Microsoft.SharePoint.SPContext.Current.Site.Url));
            jsString.Append(string.Format("\nvar hostWebUrl = \"{0}\";", Microsoft.SharePoint.SPContext.Current.Web.Url));
            jsString.Append(string.Format("\nvar configKey = \"{0}\";", ConfigKey));
            string visibleLevels = IsDataProviderFound ? CurrentConfig.VisualConfiguration.NumberOfVisibleLevels.ToString() : "0";
            jsString.Append(string.Format("\nvar maxVisibleLevels = {0};", visibleLevels));
            CustomCss.Text = IsDataProviderFound ? CurrentConfig.VisualConfiguration.CustomCss : "";
            Page.ClientScript.RegisterClientScriptBlock(GetType(), "InitValues", jsString.ToString(), true);
        }

        private bool ToggleVisibilityByPersonsExistence(Dictionary<string, PersonInfo> persons)
        {
            // Returns true only when at least one person exists; the style helpers hide or show
            // the chart to match.
            if (persons.Count() == 0)
            {
                StyleExtensions.AddStyleProperty(OrganizationChart);
                AddNewItemContainer.Visible = true;
                return false;
            }
            else
            {
                StyleExtensions.RemoveStyleProperty(OrganizationChart);
                AddNewItemContainer.Visible = false;
                return true;
            }
        }

        private void InitJqueryEvents()
        {
            // Holds the __EVENTARGUMENT posted by client script. Only the first matching branch
            // runs, and the matching ignores case. "replaceState#" doesn't contain "replace#", so
            // the two branches don't overlap.
            var request = Page.Request[EventArgumentParam];
            if (StringExtensions2.ContainsIgnoreCase(request, "deleteId#"))
            {
                string deleteId = ExtractIdFromRequest(request);
                // A "deleteId" argument with no id after the separator falls through and does
                // nothing.
                if (!string.IsNullOrEmpty(deleteId))
                {
                    DeletePerson(deleteId);
                    return;
                }
            }
            else if (StringExtensions2.ContainsIgnoreCase(request, "clearCache"))
            {
                IsCacheClearNeeded = true;
                return;
            }
            else if (StringExtensions2.ContainsIgnoreCase(request, "editModeOn"))
            {
                InitContainerDragAndDrop();
                return;
            }
            else if (StringExtensions2.ContainsIgnoreCase(request, "editModeOff"))
            {
                DisableDragAndDrop();
                return;
            }
            else if (StringExtensions2.ContainsIgnoreCase(request, "replace#"))
            {
                // Worked example: replace#"x"#"y" becomes "x"#"y", which splits into "x" and "y";
                // after trimming, x is moved under manager y.
                string[] nodesToReplace = request.Replace("replace#", string.Empty).Split(Separator);
                var decodedNodes = nodesToReplace.Select(TrimSerializedId);
                var manageeId = ModelExtensions.UnescapeUnderscores(decodedNodes.First());
                var managerId = ModelExtensions.UnescapeUnderscores(decodedNodes.Last());
                UpdateTreeNodes(manageeId, managerId);
                return;
            }
            else if (StringExtensions2.ContainsIgnoreCase(request, "replaceState#"))
            {
                _isRequestedCacheClear = true;
                return;
            }
        }

        private static string TrimSerializedId(string serializedId)
        {
            // Trim works on both ends: a value of a quote, a colon, id and a quote becomes ":id"
            // and then "id".
            string trimmed = serializedId.Trim('"');
            return trimmed.Trim(':');
        }

        private void UpdateTreeNodes(string manageeId, string managerId)
        {
            GetDataProvider().UpdatePersonManager(manageeId, managerId);
            // Rebinds straight away so the moved person shows under the new manager; outside a
            // postback PopulateOrgChart returns without binding.
            PopulateOrgChart();
        }

        private void DeletePerson(string deleteId)
        {
            string decodedId = DecodeToViewPersonManager(deleteId);
            GetDataProvider().DeletePerson(decodedId);
        }

        private string DecodeToViewPersonManager(string serializedLogin)
        {
            // Every underscore becomes a backslash, e.g. "a_b" becomes "a\b".
            return serializedLogin.Replace('_', '\\');
        }

        private string ExtractIdFromRequest(string request)
        {
            // Returns the part after the last separator, e.g. "a#b#c" gives "c"; with no separator
            // it returns an empty string.
            string[] requests = request.Split(Separator);
            if (requests.Length > 1)
            {
                return requests.Last();
            }
            return string.Empty;
        }

        private void OrgChart_DrillDown(object sender, OrgChartDrillDownEventArguments e)
        {
            // When collapsing is off, a drill-down must never leave the node collapsed.
            if (!CurrentConfig.VisualConfiguration.IsCollapsingEnabled)
                e.SourceNode.Collapsed = false;
            var context = e.SourceNode.Parent as OrgChartNode;
            var result = new List<string>();
            // Walks up from the parent to the root, collecting the text of each ancestor's first
            // group item. Each ancestor therefore needs at least one group item, or the index
            // throws.
            while (context != null)
            {
                result.Add(context.GroupItems[0].Text);
                context = context.Parent as OrgChartNode;
            }
            // Reversed so the list runs from root to nearest parent, then sent to the client as a
            // JSON array assigned to varGroupParent.
            result.Reverse();
            string groupParents = new JavaScriptSerializer().Serialize(result);
            ScriptManager.RegisterClientScriptBlock(Page, Page.GetType(), "groupInit", "varGroupParent = " + groupParents, true);
        }

        private void EnsureRadAjax()
        {
            RadAjaxManager ajaxManager = RadAjaxManager.GetCurrent(this.Page);
            if (ajaxManager != null)
            {
                // When the page has a RadAjaxManager, the panel updates itself during ajax
                // requests; without a manager nothing is registered.
                ajaxManager.AjaxSettings.AddAjaxSetting(RadAjaxPanel, RadAjaxPanel, null);
            }
        }

        private void InitMouseWheel()
        {
            if (CurrentConfig.VisualConfiguration.IsZoomEnabled)
            {
                EnableMouseWheel();
            }
            else
            {
                DisableMouseWheel();
            }
        }

        private void InitRightControlZone()
        {
            BindTogglesVisibility();
        }

        private void BindTogglesVisibility()
        {
            // Edit mode is forced off and its toggle hidden when there is no provider or the user
            // can't edit. The settings link needs the AddAndCustomizePages permission.
            if (!IsDataProviderFound || !GetDataProvider().DoesUserHasEditPermissions())
            {
                IsEditMode = false;
                EditModeOnOff.Visible = false;
            }
            if (!HasManagePermissions())
                SettingsLink.Visible = false;
        }

        private bool HasManagePermissions()
        {
            return Microsoft.SharePoint.SPContext.Current.Web.
                DoesUserHavePermissions(Microsoft.SharePoint.SPBasePermissions.AddAndCustomizePages);
        }

        private void InitTrialVersionContainers()
        {
            if (LicenseManager.LicenseInfo.IsValid)
            {
                // Called only for trial licenses: a valid trial shows the countdown, and an
                // expired one hides search and shows the expired container.
                TrialVersionText.Text = string.Format(TrialVersionMessage, LicenseManager.LicenseInfo.RemainingDays);
            }
            else
            {
                HideErrorAndSearchContainers();
                TrialExpiredContainer.Visible = true;
            }
        }

        private void OrgChartNodeDropHandler(object sender, OrgChartNodeDropEventArguments e)
        {
        }

        private void OrgChartGroupItemDropHandler(object sender, OrgChartGroupItemDropEventArguments e)
        {
        }

        private void BindOrgChartGroups(GroupsAndPersons groupsAndPersons)
        {
            // Property names come from lambdas, so renaming a model property updates the binding.
            // Group nodes link through their hash codes, and persons join a group through
            // GroupHashCode.
            this.OrganizationChart.GroupEnabledBinding.NodeBindingSettings.DataFieldID = ExpressionHelpers.GetPropertyName(() => ExpressionHelpers.CreateDefault<OrgChartGroup>().IdHashCode);
            this.OrganizationChart.GroupEnabledBinding.NodeBindingSettings.DataFieldParentID = ExpressionHelpers.GetPropertyName(() => ExpressionHelpers.CreateDefault<OrgChartGroup>().ParentHashCode);
            this.OrganizationChart.GroupEnabledBinding.NodeBindingSettings.DataCollapsedField = ExpressionHelpers.GetPropertyName(() => ExpressionHelpers.CreateDefault<OrgChartGroup>().IsCollapsed);
            this.OrganizationChart.GroupEnabledBinding.NodeBindingSettings.DataGroupCollapsedField = ExpressionHelpers.GetPropertyName(() => ExpressionHelpers.CreateDefault<OrgChartGroup>().IsGroupCollapsed);
            this.OrganizationChart.GroupEnabledBinding.NodeBindingSettings.DataSource = groupsAndPersons.Groups;

            this.OrganizationChart.GroupEnabledBinding.GroupItemBindingSettings.DataFieldID = ExpressionHelpers.GetPropertyName(() => ExpressionHelpers.CreateDefault<PersonInfo>().IdHashCode);
            this.OrganizationChart.GroupEnabledBinding.GroupItemBindingSettings.DataFieldNodeID = ExpressionHelpers.GetPropertyName(() => ExpressionHelpers.CreateDefault<PersonInfo>().GroupHashCode);
            this.OrganizationChart.GroupEnabledBinding.GroupItemBindingSettings.DataTextField = ExpressionHelpers.GetPropertyName(() => ExpressionHelpers.CreateDefault<PersonInfo>().FullName);
            this.OrganizationChart.GroupEnabledBinding.GroupItemBindingSettings.DataSource = groupsAndPersons.Persons.Values;
            this.OrganizationChart.DataBind();

            // Expand the tree only when the cached data has just been refreshed.
            if (_isRequestedCacheClear || IsCacheClearNeeded)
            {
                // Expands nodes whose Level is below NumberOfVisibleLevels minus one; for example,
                // with 3 visible levels, nodes at Level 0 and 1 are expanded. Every node is then
                // handed to the provider for tree search. The field is read directly because
                // GetDataProvider has already filled it.
                this.OrganizationChart.ExpandNodes(e => e.Level < CurrentConfig.VisualConfiguration.NumberOfVisibleLevels - 1);
                var allNodes = this.OrganizationChart.GetAllNodes();
                _dataProvider.PushTreeSearchData(allNodes);
            }
        }

        private void BindOrgChart(Dictionary<string, PersonInfo> profiles)
        {
            // Flat tree: each person node finds its parent through ManagerHashCode.
            this.OrganizationChart.DataFieldID = ExpressionHelpers.GetPropertyName(() => ExpressionHelpers.CreateDefault<PersonInfo>().IdHashCode);
            this.OrganizationChart.DataTextField = ExpressionHelpers.GetPropertyName(() => ExpressionHelpers.CreateDefault<PersonInfo>().FullName);
            this.OrganizationChart.DataFieldParentID = ExpressionHelpers.GetPropertyName(() => ExpressionHelpers.CreateDefault<PersonInfo>().ManagerHashCode);
            this.OrganizationChart.DataCollapsedField = ExpressionHelpers.GetPropertyName(() => ExpressionHelpers.CreateDefault<PersonInfo>().IsCollapsed);
            this.OrganizationChart.DataSource = profiles.Values;
            this.OrganizationChart.DataBind();

            // Expand the tree only when the cached data has just been refreshed.
            if (_isRequestedCacheClear || IsCacheClearNeeded)
            {
                this.OrganizationChart.ExpandNodes(e => e.Level < CurrentConfig.VisualConfiguration.NumberOfVisibleLevels - 1);
                var allNodes = this.OrganizationChart.GetAllNodes();
                _dataProvider.PushTreeSearchData(allNodes);
            }
        }

        public override void Dispose()
        {
            try
            {
                // The base control is disposed before the provider. Any failure is logged and
                // shown rather than thrown.
                base.Dispose();
                if (GetDataProvider() != null)
                {
                    GetDataProvider().Dispose();
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Dispose", ex);
                ShowErrorMessage();
            }
        }

        protected void OnRebuildLinkButtonClick(object sender, EventArgs e)
        {
        }

        private void InitContainerDragAndDrop()
        {
            // Sets the ViewState flag, asks the client to call editModeOn, and wires the drop
            // events before enabling drag-and-drop; group item drops apply only in grouped mode.
            IsEditMode = true;
            Page.ClientScript.RegisterClientScriptBlock(GetType(), "EditModeOnError", "editModeOn()", true);
            if (CurrentConfig.VisualConfiguration.GatherInGroups)
                OrganizationChart.GroupItemDrop += OrgChartGroupItemDropHandler;
            OrganizationChart.NodeDrop += OrgChartNodeDropHandler;
            OrganizationChart.EnableDragAndDrop = true;
        }

        private void DisableDragAndDrop()
        {
            // Mirrors InitContainerDragAndDrop: clears the flag, calls editModeOff on the client,
            // and unwires the same handlers before disabling dragging.
            IsEditMode = false;
            Page.ClientScript.RegisterClientScriptBlock(GetType(), "EditModeOffError", "editModeOff()", true);
            if (CurrentConfig.VisualConfiguration.GatherInGroups)
                OrganizationChart.GroupItemDrop -= OrgChartGroupItemDropHandler;
            OrganizationChart.NodeDrop -= OrgChartNodeDropHandler;
            OrganizationChart.EnableDragAndDrop = false;
        }

        private void EnableMouseWheel()
        {
            // HideError calls this early in each load; InitMouseWheel or an error later replaces
            // the call.
            IsZoomEnabledLiteral.Text = "enableMouseWheel();";
        }

        private void DisableMouseWheel()
        {
            IsZoomEnabledLiteral.Text = "disableMouseWheel();";
        }

        private void ShowErrorMessage()
        {
            ShowErrorMessage(Resources.GeneralErrorMsg);
        }

        /// <summary>
        /// The message goes into a Literal and is rendered as-is, after search is hidden.
        /// </summary>
        private void ShowErrorMessage(string messageToDisplay)
        {
            HideErrorAndSearchContainers();
            InformationMsg.Text = messageToDisplay;
            ErrorMessageContainer.Visible = true;
        }

        private void HideError()
        {
            // Restores search and mouse wheel; InitOrgChart calls this first so an error from an
            // earlier postback doesn't stay on screen.
            ShowSearchContainer();
            ErrorMessageContainer.Visible = false;
        }

        private void ShowSearchContainer()
        {

            EnableMouseWheel();
            LoadYOffsetForSearchContainer();
            SearchContainer.Visible = true;
            StyleExtensions.RemoveStyleProperty(OrganizationChart);
        }

        private void HideErrorAndSearchContainers()
        {
            DisableMouseWheel();
            // Error and expired states add the offset class to the right-hand zone, and showing
            // search removes it again.
            LoadBySettingsYOffsetForSettingsZone();
            SearchContainer.Visible = false;
            StyleExtensions.AddStyleProperty(OrganizationChart);
        }

        private void LoadBySettingsYOffsetForSettingsZone()
        {
            var defaultYOffset = "69px";
            AppendAttributeToControl(RightControlZone, defaultYOffset);
        }

        private void LoadYOffsetForSearchContainer()
        {
            var defaultYOffset = "69px";
            RemoveDefaultYOffsetAttribute(RightControlZone, defaultYOffset);
        }

        private void AppendAttributeToControl(HtmlControl control, string toAppend)
        {
            // Appends the class token after a space, e.g. "a" plus "69px" gives "a 69px"; with no
            // class attribute, the token becomes the whole attribute.
            var anchorCssClasses = control.Attributes["class"];
            if (string.IsNullOrEmpty(anchorCssClasses))
            {
                control.Attributes.Add("class", toAppend);
            }
            else
            {
                control.Attributes["class"] = string.Format("{0} {1}", anchorCssClasses, toAppend);
            }
        }

        private void RemoveDefaultYOffsetAttribute(HtmlControl control, string cssClass)
        {
            // Expects the class attribute to be present. Replace removes every occurrence and
            // leaves the spaces, e.g. "a 69px" becomes "a ".
            string anchorCssClasses = control.Attributes["class"];

            if (anchorCssClasses.Contains(cssClass))
            {
                var newCssClasses = anchorCssClasses.Replace(cssClass, string.Empty);
                control.Attributes["class"] = newCssClasses;
            }
        }
        protected bool IsNullOrEmpty(object val)
        {
            // Whitespace-only text counts as empty, e.g. "  " gives true, and so does null.
            return val == null || string.IsNullOrEmpty(val.ToString().Trim());
        }

        private void SetPageNoCacheHeader()
        {
            // NoCache sends headers telling the browser and proxies not to store this response.
            Response.Cache.SetCacheability(HttpCacheability.NoCache);
        }
        #endregion
    }
}
