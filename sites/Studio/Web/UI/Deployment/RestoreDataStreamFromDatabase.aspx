<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Deployment.RestoreDataStreamFromDatabase, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="ActionStatus" Src="~/Web/UI/Deployment/ActionStatus.ascx" %>
<%@ Register TagPrefix="uc" TagName="DataStreamObjectsTreeCtrl" Src="~/Web/UI/Deployment/DataStreamObjectsTreeCtrl.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<sd:WizardForm ID="WizardForm" runat="server" OnActivePageChanged="WizardForm_ActivePageChanged">
<sd:WizardTemplatedPage ID="WizardPage1" runat="server" Title="Dashboard Suite Restore - Elements"><ContentTemplate>
<uc:DataStreamObjectsTreeCtrl ID="importElementsTree" runat="server" /><sd:WizardButton ID="btnValidate" runat="server" Text="Validate" /><sd:WizardButton ID="btnNext" runat="server" Text="Next" OnClick="btnNext_OnClick" /><sd:WizardButton ID="btnTreeCancel" runat="server" ButtonType="Cancel" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="WizardPage2" runat="server" Title="Dashboard Suite Restore - Confirmation"><ContentTemplate>
<sd:WizardButton ID="WizardButtonImport" runat="server" Text="Import" OnClick="WizardButtonImport_OnClick" /><sd:WizardButton ID="btnBack" runat="server" Text="Back" CausesValidation="false" OnClick="btnBack_OnClick" /><sd:WizardButton ID="btnCancel" runat="server" ButtonType="Cancel" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="WizardPage3" runat="server" Title="Dashboard Suite Restore"><ContentTemplate>
<uc:ActionStatus ID="actionStatus" runat="server" OnViewLogClick="lbtnDownloadLog_Click" /><asp:Button ID="btnOpenDashboardSuite" runat="server" Text="Open dashboard suite" /><sd:WizardButton ID="btnBack" runat="server" Text="Back" CausesValidation="false" OnClick="btnBack_OnClick" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<asp:UpdatePanel ID="propertiesPanel" runat="server" />
</form>
</body>
</html>
