<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Activities.SetStage.SetStageActivityWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="ActivityDetailsPage" runat="server" />
<sd:WizardTemplatedPage ID="StageSettingsPage" runat="server" />
</sd:WizardForm>
