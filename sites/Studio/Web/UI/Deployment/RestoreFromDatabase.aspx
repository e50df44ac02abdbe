<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Deployment.RestoreFromDatabase, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="ActionStatus" Src="~/Web/UI/Deployment/ActionStatus.ascx" %>
<%@ Register TagPrefix="uc" TagName="JobHostMappingsWizard" Src="~/Web/UI/Deployment/JobHostMappingsWizard.ascx" %>
<%@ Register TagPrefix="uc" TagName="MappingsWizard" Src="~/Web/UI/Deployment/MappingsWizard.ascx" %>
<%@ Register TagPrefix="uc" TagName="ObjectsTreeCtrl" Src="~/Web/UI/Deployment/ObjectsTreeCtrl.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<sd:WizardForm ID="WizardForm" runat="server" OnActivePageChanged="WizardForm_ActivePageChanged">
<sd:WizardTemplatedPage ID="WizardPage1" runat="server" Title="Workflow Restore - Elements"><ContentTemplate>
<uc:ObjectsTreeCtrl ID="importElementsTree" runat="server" /><sd:WizardButton ID="btnValidate" runat="server" Text="Validate" /><sd:WizardButton ID="btnTreeNext" runat="server" Text="Next" OnClick="btnNext_OnClick" /><sd:WizardButton ID="btnTreeCancel" runat="server" ButtonType="Cancel" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="WizardPage2" runat="server" Title="Workflow Restore - Missing Extensions"><ContentTemplate>
<asp:RadioButton ID="rbCancel" runat="server" GroupName="MissingExtensions" Text="Cancel the import" Checked="true" /><asp:RadioButton ID="rbIgnore" runat="server" GroupName="MissingExtensions" Text="Ignore the missing extensions" /><sd:WizardButton ID="btnExtensionsBack" runat="server" Text="Back" CausesValidation="false" OnClick="btnBack_OnClick" /><sd:WizardButton ID="btnExtensionsNext" runat="server" Text="Next" OnClick="btnNext_OnClick" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="WizardPage3" runat="server" Title="Workflow Restore - Mappings"><ContentTemplate>
<uc:MappingsWizard ID="mappingsWizard" runat="server" /><sd:WizardButton ID="btnMappingsBack" runat="server" Text="Back" CausesValidation="false" OnClick="btnBack_OnClick" /><sd:WizardButton ID="btnMappingsNext" runat="server" Text="Next" OnClick="btnNext_OnClick" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="WizardPage4" runat="server" Title="Workflow Restore - Matched Mappings"><ContentTemplate>
<uc:MappingsWizard ID="mappingsWizard" runat="server" DisplayMatchedItems="true" /><sd:WizardButton ID="btnMatchedBack" runat="server" Text="Back" CausesValidation="false" OnClick="btnBack_OnClick" /><sd:WizardButton ID="btnMatchedNext" runat="server" Text="Next" OnClick="btnNext_OnClick" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="WizardPage5" runat="server" Title="Workflow Restore - Job Hosts"><ContentTemplate>
<uc:JobHostMappingsWizard ID="mwJobs" runat="server" /><sd:WizardButton ID="btnJobsBack" runat="server" Text="Back" CausesValidation="false" OnClick="btnBack_OnClick" /><sd:WizardButton ID="btnJobsNext" runat="server" Text="Next" OnClick="btnNext_OnClick" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="WizardPage6" runat="server" Title="Workflow Restore - Confirmation"><ContentTemplate>
<sd:WizardButton ID="WizardButtonImport" runat="server" Text="Import" OnClick="WizardButtonImport_OnClick" /><sd:WizardButton ID="btnBack" runat="server" Text="Back" CausesValidation="false" OnClick="btnBack_OnClick" /><sd:WizardButton ID="btnCancel" runat="server" ButtonType="Cancel" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="WizardPage7" runat="server" Title="Workflow Restore"><ContentTemplate>
<uc:ActionStatus ID="actionStatus" runat="server" OnViewLogClick="lbtnDownloadLog_Click" /><asp:Button ID="btnOpenWorkflow" runat="server" Text="Open workflow" /><sd:WizardButton ID="btnBack" runat="server" Text="Back" CausesValidation="false" OnClick="btnBack_OnClick" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<asp:UpdatePanel ID="propertiesPanel" runat="server" />
</form>
</body>
</html>
