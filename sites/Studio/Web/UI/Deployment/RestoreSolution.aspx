<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Deployment.RestoreSolution, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="ActionStatus" Src="~/Web/UI/Deployment/ActionStatus.ascx" %>
<%@ Register TagPrefix="uc" TagName="PlanMappingsWizard" Src="~/Web/UI/Deployment/PlanMappingsWizard.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<sd:WizardForm ID="WizardForm" runat="server" OnActivePageChanged="WizardForm_ActivePageChanged">
<sd:WizardTemplatedPage ID="WizardPage1" runat="server" Title="Solution Restore"><ContentTemplate>
<rad:RadAsyncUpload ID="rauPackageUpload" runat="server" /><asp:CustomValidator ID="cvalAttachment" runat="server" OnServerValidate="cvalAttachment_ServerValidate" /><asp:Label ID="lblMessage" runat="server" /><sd:WizardButton ID="btnUploadNext" runat="server" Text="Next" OnClick="OnNextClick" /><sd:WizardButton ID="btnUploadCancel" runat="server" ButtonType="Cancel" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="WizardPage2" runat="server" Title="Solution Restore - Root Group"><ContentTemplate>
<uc:PlanMappingsWizard ID="rootMappingWizard" runat="server" /><sd:WizardButton ID="btnRootBack" runat="server" Text="Back" CausesValidation="false" OnClick="btnBack_OnClick" /><sd:WizardButton ID="btnRootNext" runat="server" Text="Next" OnClick="btnNext_OnClick" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="WizardPage3" runat="server" Title="Solution Restore - Mappings"><ContentTemplate>
<uc:PlanMappingsWizard ID="planMappingsWizard" runat="server" /><sd:WizardButton ID="btnPlanBack" runat="server" Text="Back" CausesValidation="false" OnClick="btnBack_OnClick" /><sd:WizardButton ID="btnPlanNext" runat="server" Text="Next" OnClick="btnNext_OnClick" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="WizardPage4" runat="server" Title="Solution Restore - Confirmation"><ContentTemplate>
<sd:WizardButton ID="WizardButtonImport" runat="server" Text="Import" OnClick="WizardButtonImport_OnClick" /><sd:WizardButton ID="btnBack" runat="server" Text="Back" CausesValidation="false" OnClick="btnBack_OnClick" /><sd:WizardButton ID="btnCancel" runat="server" ButtonType="Cancel" /><sd:WizardButton ID="btnValidate" runat="server" Text="Validate" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="WizardPage5" runat="server" Title="Solution Restore"><ContentTemplate>
<uc:ActionStatus ID="actionStatus" runat="server" OnViewLogClick="lbtnDownloadLog_Click" /><sd:WizardButton ID="btnBack" runat="server" Text="Back" CausesValidation="false" OnClick="btnBack_OnClick" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<asp:UpdatePanel ID="propertiesPanel" runat="server" />
</form>
</body>
</html>
