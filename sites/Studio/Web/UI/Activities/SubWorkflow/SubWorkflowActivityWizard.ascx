<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Activities.SubWorkflow.SubWorkflowActivityWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="ui10" Namespace="SelleZo.Sequence.Design.Web.UI" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="SubWorkflowActivityInDetails" Src="~/Web/UI/Activities/SubWorkflow/SubWorkflowActivityInDetails.ascx" %>
<%@ Register TagPrefix="uc" TagName="SubWorkflowActivityOutDetails" Src="~/Web/UI/Activities/SubWorkflow/SubWorkflowActivityOutDetails.ascx" %>
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="ActivityDetailsPage" runat="server" />
<sd:WizardTemplatedPage ID="MainFlowGridSettingsPage" runat="server"><ContentTemplate><ui10:WorkflowPicker ID="SubWorkflowPicker" AutoPostBack="true" OnSelectedWorkflowChanged="OnSubWorkflowPickerSelectedWorkflowChanged" runat="server" /><uc:SubWorkflowActivityInDetails ID="SubWorkflowActivityInDetails" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="SubFlowGridSettingsPage" runat="server"><ContentTemplate><uc:SubWorkflowActivityOutDetails ID="SubWorkflowActivityOutDetails" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<asp:UpdateProgress ID="UpdateProgress1" runat="server" />
