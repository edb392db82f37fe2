<%@ Page Language="C#" AutoEventWireup="true" Inherits="Jalvitor.OrgChart.Pages.AddPersonPage, Jalvitor.OrgChart" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Add person</title>
    <SharePoint:CssRegistration ID="jquery_ui_custom" runat="server" Name="/_layouts/15/Jalvitor.OrgChart/css/jquery-ui.custom.css" />
    <SharePoint:CssRegistration ID="select2" runat="server" Name="/_layouts/15/Jalvitor.OrgChart/css/select2.css" />
    <SharePoint:CssRegistration ID="orgchart" runat="server" Name="/_layouts/15/Jalvitor.OrgChart/css/orgchart.css" />
    <SharePoint:ScriptLink ID="jquery_js" runat="server" Name="/_layouts/15/Jalvitor.OrgChart/js/jquery.js" />
    <SharePoint:ScriptLink ID="jquery_ui_custom_js" runat="server" Name="/_layouts/15/Jalvitor.OrgChart/js/jquery-ui.custom.js" />
    <SharePoint:ScriptLink ID="orgchart_js" runat="server" Name="/_layouts/15/Jalvitor.OrgChart/js/orgchart.js" />
    <SharePoint:ScriptLink ID="select2_min_js" runat="server" Name="/_layouts/15/Jalvitor.OrgChart/js/select2.min.js" />
    <SharePoint:ScriptLink ID="handlebars_js" runat="server" Name="/_layouts/15/Jalvitor.OrgChart/js/handlebars.js" />
</head>
<body>
    <form id="AddPersonForm" runat="server">
        <div id="ErrorContainer" runat="server" visible="false" enableviewstate="false"><asp:Literal ID="ErrorMessage" runat="server" /></div>
        <div>
            <asp:RadioButton ID="Existing" runat="server" GroupName="PersonSource" Text="Existing employee" />
            <input type="text" name="ExistingEmployeeId" />
        </div>
        <div>
            <asp:RadioButton ID="CreateNew" runat="server" GroupName="PersonSource" Text="New employee" Checked="true" />
        </div>
        <asp:Repeater ID="FieldsRepeater" runat="server">
            <ItemTemplate>
                <div>
                    <label><%# Eval("FieldMapping.InternalFieldName") %></label>
                    <asp:TextBox ID="FieldTextbox" runat="server" FieldInternalName='<%# Eval("FieldMapping.InternalFieldName") %>' />
                </div>
            </ItemTemplate>
        </asp:Repeater>
        <asp:Button ID="SaveButton" runat="server" Text="Save" OnClick="SaveButtonClicked" />
    </form>
</body>
</html>
