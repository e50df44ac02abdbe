<%@ Control Language="C#" Inherits="SelleZo.Sequence.HotOperations.Design.Web.UI.Solutions.HotOperationSolutionConfigurationWizard, SelleZo.Sequence.HotOperations.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="AllocationRulesEditor" Src="~/Web/UI/HotOperations/Plans/AllocationRulesEditor.ascx" %>
<%@ Register TagPrefix="uc" TagName="AssignResources" Src="~/Web/UI/HotOperations/Resources/AssignResources.ascx" %>
<%@ Register TagPrefix="uc" TagName="MasterWorkflowDefinition" Src="~/Web/UI/Solutions/MasterWorkflowDefinition.ascx" %>
<sd:WizardForm ID="WizardForm" runat="server" OnActivePageChanged="OnActivePageChanged">
<sd:WizardTemplatedPage runat="server"></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage runat="server"><ContentTemplate><uc:MasterWorkflowDefinition ID="MasterWorkflowDefinition" runat="server" OnSelectedWorkflowSpaceChanged="OnSelectedWorkflowSpaceChanged" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage runat="server"></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage runat="server"><ContentTemplate><uc:AssignResources ID="ResourceAssignment" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage runat="server"><ContentTemplate><uc:AllocationRulesEditor ID="AllocationEditor" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
