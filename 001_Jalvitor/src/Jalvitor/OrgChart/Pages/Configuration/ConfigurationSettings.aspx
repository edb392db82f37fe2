<%@ Page Language="C#" AutoEventWireup="true" Inherits="Jalvitor.OrgChart.Pages.ConfigurationWizard, Jalvitor.OrgChart" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Organization chart settings</title>
    <SharePoint:CssRegistration ID="codemirror_css" runat="server" Name="/_layouts/15/Jalvitor.OrgChart/css/codemirror.css" />
    <SharePoint:CssRegistration ID="jquery_ui_custom_css" runat="server" Name="/_layouts/15/Jalvitor.OrgChart/css/jquery-ui.custom.css" />
    <SharePoint:CssRegistration ID="smart_wizard_css" runat="server" Name="/_layouts/15/Jalvitor.OrgChart/css/smart_wizard.css" />
    <SharePoint:CssRegistration ID="orgchart_css" runat="server" Name="/_layouts/15/Jalvitor.OrgChart/css/orgchart.css" />
    <SharePoint:ScriptLink ID="jquery_js" runat="server" Name="/_layouts/15/Jalvitor.OrgChart/js/jquery.js" />
    <SharePoint:ScriptLink ID="jquery_ui_custom_js" runat="server" Name="/_layouts/15/Jalvitor.OrgChart/js/jquery-ui.custom.js" />
    <SharePoint:ScriptLink ID="handlebars_js" runat="server" Name="/_layouts/15/Jalvitor.OrgChart/js/handlebars.js" />
    <SharePoint:ScriptLink ID="orgchart_js" runat="server" Name="/_layouts/15/Jalvitor.OrgChart/js/orgchart.js" />
    <SharePoint:ScriptLink ID="configwizard_orgchart_js" runat="server" Name="/_layouts/15/Jalvitor.OrgChart/js/configwizard.orgchart.js" />
    <SharePoint:ScriptLink ID="jquery_smartWizard_js" runat="server" Name="/_layouts/15/Jalvitor.OrgChart/js/jquery.smartWizard.js" />
    <SharePoint:ScriptLink ID="codemirror_js" runat="server" Name="/_layouts/15/Jalvitor.OrgChart/js/codemirror.js" />
    <SharePoint:ScriptLink ID="css_js" runat="server" Name="/_layouts/15/Jalvitor.OrgChart/js/css.js" />
    <SharePoint:ScriptLink ID="sql_js" runat="server" Name="/_layouts/15/Jalvitor.OrgChart/js/sql.js" />
</head>
<body>
    <form id="ConfigurationForm" runat="server">
        <SharePoint:FormDigest ID="FormDigest1" runat="server" />
    </form>
</body>
</html>
