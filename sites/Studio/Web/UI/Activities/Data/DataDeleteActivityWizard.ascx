<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Activities.Data.DataDeleteActivityWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<sd:WizardForm ID="DeleteActivityWizrdForm" runat="server">
<sd:WizardTemplatedPage ID="ActivityDetailsPage" runat="server" />
<sd:WizardTemplatedPage ID="TargetDatabaseDetailsPage" runat="server" />
<sd:WizardTemplatedPage ID="TransactionDetailsPage" runat="server" />
</sd:WizardForm>
