<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Deployment.ImportDataStreamPackage, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="ActionStatus" Src="~/Web/UI/Deployment/ActionStatus.ascx" %>
<%@ Register TagPrefix="uc" TagName="DataStreamObjectsTreeCtrl" Src="~/Web/UI/Deployment/DataStreamObjectsTreeCtrl.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="WizardPage1" runat="server" Title="Dashboard Suite Import"><ContentTemplate>
<rad:RadAsyncUpload ID="rauPackageUpload" runat="server" /><asp:CustomValidator ID="cvalAttachment" runat="server" OnServerValidate="cvalAttachment_ServerValidate" /><asp:Label ID="lblMessage" runat="server" /><sd:WizardButton ID="btnUploadNext" runat="server" Text="Next" OnClick="OnNextClick" /><sd:WizardButton ID="btnUploadCancel" runat="server" ButtonType="Cancel" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="WizardPage2" runat="server" Title="Dashboard Suite Import - Elements"><ContentTemplate>
<uc:DataStreamObjectsTreeCtrl ID="importElementsTree" runat="server" /><sd:WizardButton ID="btnValidate" runat="server" Text="Validate" /><sd:WizardButton ID="btnTreeBack" runat="server" Text="Back" CausesValidation="false" OnClick="btnBack_OnClick" /><sd:WizardButton ID="btnNext" runat="server" Text="Next" OnClick="btnNext_OnClick" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="WizardPage3" runat="server" Title="Dashboard Suite Import - Confirmation"><ContentTemplate>
<sd:WizardButton ID="WizardButtonImport" runat="server" Text="Import" OnClick="WizardButtonImport_OnClick" /><sd:WizardButton ID="btnBack" runat="server" Text="Back" CausesValidation="false" OnClick="btnBack_OnClick" /><sd:WizardButton ID="btnCancel" runat="server" ButtonType="Cancel" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="WizardPage4" runat="server" Title="Dashboard Suite Import"><ContentTemplate>
<uc:ActionStatus ID="actionStatus" runat="server" OnViewLogClick="lbtnDownloadLog_Click" /><asp:Button ID="btnOpenDashboardSuite" runat="server" Text="Open dashboard suite" /><asp:Button ID="WizardButtonFinish" runat="server" Text="Finish" /><sd:WizardButton ID="btnBack" runat="server" Text="Back" CausesValidation="false" OnClick="btnBack_OnClick" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<asp:UpdatePanel ID="propertiesPanel" runat="server" />
</form>
</body>
</html>
