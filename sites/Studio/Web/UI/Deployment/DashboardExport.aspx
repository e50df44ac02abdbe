<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Deployment.DashboardExport, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="AddDashboardDeploymentItem" Src="~/Web/UI/Deployment/AddDashboardDeploymentItem.ascx" %>
<%@ Register TagPrefix="uc" TagName="DashboardExportGrid" Src="~/Web/UI/Deployment/DashboardExportGrid.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="WizardTemplatedPage1" runat="server"><ContentTemplate>
<uc:DashboardExportGrid ID="dashboardExportGrid" runat="server" OnAddItem="dashboardExportGrid_AddItem" /><sd:WizardButton ID="btnExport" runat="server" Text="Export" OnClick="btnExport_Click" /><sd:WizardButton ID="btnCancel" runat="server" ButtonType="Cancel" /><sd:WizardButton ID="btnNext" runat="server" Text="Next" OnClick="btnNext_Click" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="WizardPage1" runat="server"><ContentTemplate>
<uc:AddDashboardDeploymentItem ID="addDashboardDeploymentItem" runat="server" /><sd:WizardButton ID="btnAddItems" runat="server" Text="Add" OnClick="btnAddItems_Click" /><asp:Button ID="btnBack" runat="server" Text="Back" CausesValidation="false" OnClick="btnBack_Click" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="WizardPage2" runat="server"><ContentTemplate>
<asp:Panel ID="pnlSuccesMessage" runat="server"><asp:LinkButton ID="lbtnDownload" runat="server" Text="Download the package" OnClick="lbtnDownload_Click" /></asp:Panel><asp:Panel ID="pnlErrorMessage" runat="server"><asp:Label ID="lblErrorMessage" runat="server" /></asp:Panel></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
