<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Activities.Goto.GotoActivityWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="ActivityPropertiesPage" runat="server" />
<sd:WizardTemplatedPage ID="ActivityDefinitionPage" runat="server" />
</sd:WizardForm>
