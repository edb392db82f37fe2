<%@ Page Language="C#" AutoEventWireup="true" Inherits="Jalvitor.OrgChart.Pages.EditPersonPage, Jalvitor.OrgChart" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Edit person</title>
    <SharePoint:CssRegistration ID="orgchart" runat="server" Name="/_layouts/15/Jalvitor.OrgChart/css/orgchart.css" />
    <SharePoint:ScriptLink ID="jquery_js" runat="server" Name="/_layouts/15/Jalvitor.OrgChart/js/jquery.js" />
    <SharePoint:ScriptLink ID="orgchart_js" runat="server" Name="/_layouts/15/Jalvitor.OrgChart/js/orgchart.js" />
</head>
<body>
    <form id="EditPersonForm" runat="server">
        <div id="ErrorContainer" runat="server" visible="false" enableviewstate="false"><asp:Literal ID="ErrorMessage" runat="server" /></div>
        <asp:Repeater ID="FieldsRepeater" runat="server">
            <ItemTemplate>
                <div>
                    <label><%# Eval("FieldMapping.InternalFieldName") %></label>
                    <asp:TextBox ID="FieldControl" runat="server" ItemName='<%# Eval("FieldMapping.InternalFieldName") %>' Text='<%# Eval("Value") %>' />
                </div>
            </ItemTemplate>
        </asp:Repeater>
        <asp:Button ID="UpdateButton" runat="server" Text="Save" OnClick="OnUpdateButtonClick" />
    </form>
</body>
</html>
