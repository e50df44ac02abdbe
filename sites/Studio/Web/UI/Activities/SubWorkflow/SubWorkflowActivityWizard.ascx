<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Activities.SubWorkflow.SubWorkflowActivityWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="ActivityDetailsPage" runat="server" />
<sd:WizardTemplatedPage ID="MainFlowGridSettingsPage" runat="server" />
<sd:WizardTemplatedPage ID="SubFlowGridSettingsPage" runat="server" />
</sd:WizardForm>
<asp:UpdateProgress ID="UpdateProgress1" runat="server" />
