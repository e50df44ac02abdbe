<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Activities.Assign.AssignActivityWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="AssignmentsList" Src="~/Web/UI/Activities/Assign/AssignmentsList.ascx" %>
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="ActivityDetailsPage" runat="server" />
<sd:WizardTemplatedPage ID="GridSettingsPage" runat="server"><ContentTemplate><uc:AssignmentsList ID="AssignmentsList" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
