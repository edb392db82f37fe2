<%@ Page Language="C#" AutoEventWireup="true" %>
<script runat="server">
    // As SharePoint's web part manager does, the web part joins its zone once the form has initialised
    // (the web part puts its Ajax manager into Page.Form from its OnInit).
    protected void Page_Init(object sender, EventArgs e)
    {
        WebPartZone.Controls.Add(new Jalvitor.OrgChart.OrgChartWebPart.OrgChartWebPart { ID = "orgchart" });
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Organization chart</title>
</head>
<body>
    <form id="PageForm" runat="server">
        <%-- SharePoint's master pages hold a ScriptManager; the chart's drill-down registers its script through it. --%>
        <asp:ScriptManager ID="ScriptManager" runat="server" />
        <asp:PlaceHolder ID="WebPartZone" runat="server" />
    </form>
</body>
</html>
