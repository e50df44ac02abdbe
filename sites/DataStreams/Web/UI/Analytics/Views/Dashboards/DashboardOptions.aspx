<%@ Page Language="C#" Inherits="SelleZo.Sequence.DataStreams.Design.Views.Dashboards.DashboardOptions, SelleZo.Sequence.DataStreams.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="DashboardOptionsEditor" Src="~/Web/UI/Analytics/Views/Dashboards/DashboardOptionsEditor.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="DashboardOptionsEditorPage" runat="server"><ContentTemplate><uc:DashboardOptionsEditor ID="DashboardOptionsEditor" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<asp:PlaceHolder ID="WizardContent" runat="server" />
</form>
</body>
</html>
