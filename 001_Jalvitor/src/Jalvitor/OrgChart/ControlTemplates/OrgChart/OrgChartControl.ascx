<%@ Control Language="C#" AutoEventWireup="true" Inherits="Jalvitor.OrgChart.ControlTemplates.OrgChart.OrgChartControl, Jalvitor.OrgChart" %>
<SharePoint:CssRegistration ID="jquery_qtip_css" runat="server" Name="/_layouts/15/Jalvitor.OrgChart/css/jquery.qtip.css" />
<SharePoint:CssRegistration ID="jquery_ui_custom_css" runat="server" Name="/_layouts/15/Jalvitor.OrgChart/css/jquery-ui.custom.css" />
<SharePoint:CssRegistration ID="orgchart_css" runat="server" Name="/_layouts/15/Jalvitor.OrgChart/css/orgchart.css" />
<SharePoint:ScriptLink ID="jquery_js" runat="server" Name="/_layouts/15/Jalvitor.OrgChart/js/jquery.js" />
<SharePoint:ScriptLink ID="dragdivscroll_js" runat="server" Name="/_layouts/15/Jalvitor.OrgChart/js/dragdivscroll.js" />
<SharePoint:ScriptLink ID="jquery_qtip_js" runat="server" Name="/_layouts/15/Jalvitor.OrgChart/js/jquery.qtip.js" />
<SharePoint:ScriptLink ID="jquery_ui_custom_js" runat="server" Name="/_layouts/15/Jalvitor.OrgChart/js/jquery-ui.custom.js" />
<SharePoint:ScriptLink ID="jquery_wheelevent_js" runat="server" Name="/_layouts/15/Jalvitor.OrgChart/js/jquery.wheelevent.js" />
<SharePoint:ScriptLink ID="handlebars_js" runat="server" Name="/_layouts/15/Jalvitor.OrgChart/js/handlebars.js" />
<SharePoint:ScriptLink ID="extension_orgchart_js" runat="server" Name="/_layouts/15/Jalvitor.OrgChart/js/extension.orgchart.js" />
<SharePoint:ScriptLink ID="orgchart_js" runat="server" Name="/_layouts/15/Jalvitor.OrgChart/js/orgchart.js" />
<telerik:RadSkinManager ID="RadSkinManager" runat="server" />
<telerik:RadScriptBlock ID="key" runat="server">
<script type="text/javascript">
    var dataProviderType = '<asp:Literal ID="DataProviderTypeKey" runat="server" />';
    <asp:Literal ID="IsZoomEnabledLiteral" runat="server" />
</script>
</telerik:RadScriptBlock>
<style type="text/css"><asp:Literal ID="CustomCss" runat="server" /></style>
<div id="TrialExpiredContainer" runat="server" visible="false">The trial period of the organization chart has expired.</div>
<div id="ErrorMessageContainer" runat="server" visible="false"><asp:Literal ID="InformationMsg" runat="server" /></div>
<div id="ConfigInitMessage" runat="server" visible="false">The organization chart is not configured yet: open its settings to choose a data source.</div>
<div id="SearchContainer" runat="server"><input type="text" name="keyword" placeholder="Find an employee" /></div>
<div id="RightControlZone" runat="server" class="plum-right-zone">
    <asp:Literal ID="TrialVersionText" runat="server" />
    <a id="EditModeOnOff" runat="server">Edit mode</a>
    <a id="SettingsLink" runat="server">Settings</a>
</div>
<div id="AddNewItemContainer" runat="server" visible="false">There is nobody in the organization chart yet: add the first person.</div>
<telerik:RadAjaxLoadingPanel ID="RadAjaxLoadingPanel" runat="server" />
<telerik:RadAjaxPanel ID="RadAjaxPanel" runat="server">
    <telerik:RadOrgChart ID="OrganizationChart" runat="server" />
</telerik:RadAjaxPanel>
<telerik:RadWindow ID="EditPersonWindow" runat="server" />
<telerik:RadWindow ID="AddPersonWindow" runat="server" />
<telerik:RadWindow ID="ConfigWizardWindow" runat="server" />
