<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Activities.JoinActivity.JoinActivityWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="ActivityDetailsPage" runat="server" />
</sd:WizardForm>
