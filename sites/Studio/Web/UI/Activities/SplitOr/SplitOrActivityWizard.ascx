<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Activities.SplitOr.SplitOrActivityWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="ConditionsList" Src="~/Web/UI/Activities/SplitConditions/ConditionsList.ascx" %>
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="ActivityDetailsPage" runat="server" />
<sd:WizardTemplatedPage ID="GridSettingsPage" runat="server"><ContentTemplate><uc:ConditionsList ID="ConditionsList" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
