<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Activities.BuiltInCommand.BuiltInCommandActivityWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="ActivityDetailsPage" runat="server" />
<sd:WizardTemplatedPage ID="BuiltInCommandPage" runat="server" />
<sd:WizardTemplatedPage ID="CommandBindingPage" runat="server" />
</sd:WizardForm>
<asp:UpdateProgress ID="UpdateProgress" runat="server" />
