<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Deployment.RestoreSolutionFromDatabase, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="ActionStatus" Src="~/Web/UI/Deployment/ActionStatus.ascx" %>
<%@ Register TagPrefix="uc" TagName="PlanMappingsWizard" Src="~/Web/UI/Deployment/PlanMappingsWizard.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<sd:WizardForm ID="WizardForm" runat="server" OnActivePageChanged="WizardForm_ActivePageChanged">
<sd:WizardTemplatedPage ID="WizardPage1" runat="server" Title="Solution Restore - Root Group"><ContentTemplate>
<uc:PlanMappingsWizard ID="rootMappingWizard" runat="server" /><sd:WizardButton ID="btnRootNext" runat="server" Text="Next" OnClick="btnNext_OnClick" /><sd:WizardButton ID="btnRootCancel" runat="server" ButtonType="Cancel" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="WizardPage2" runat="server" Title="Solution Restore - Mappings"><ContentTemplate>
<uc:PlanMappingsWizard ID="planMappingsWizard" runat="server" /><sd:WizardButton ID="btnPlanBack" runat="server" Text="Back" CausesValidation="false" OnClick="btnBack_OnClick" /><sd:WizardButton ID="btnPlanNext" runat="server" Text="Next" OnClick="btnNext_OnClick" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="WizardPage3" runat="server" Title="Solution Restore - Confirmation"><ContentTemplate>
<asp:Label ID="lblClickBackStart" runat="server" Text="Click Back to review the mappings, " /><asp:Label ID="lblClickBackEnd" runat="server" Text="or Import to restore the solution." /><sd:WizardButton ID="WizardButtonImport" runat="server" Text="Import" OnClick="WizardButtonImport_OnClick" /><sd:WizardButton ID="btnBack" runat="server" Text="Back" CausesValidation="false" OnClick="btnBack_OnClick" /><sd:WizardButton ID="btnCancel" runat="server" ButtonType="Cancel" /><sd:WizardButton ID="btnValidate" runat="server" Text="Validate" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="WizardPage4" runat="server" Title="Solution Restore"><ContentTemplate>
<uc:ActionStatus ID="actionStatus" runat="server" OnViewLogClick="lbtnDownloadLog_Click" /><sd:WizardButton ID="btnBack" runat="server" Text="Back" CausesValidation="false" OnClick="btnBack_OnClick" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<asp:UpdatePanel ID="propertiesPanel" runat="server" />
</form>
</body>
</html>
