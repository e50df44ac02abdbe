<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Activities.BuiltInCommand.BuiltInCommandActivityWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="BuiltInCommandSelector" Src="~/Web/UI/BuiltInCommand/BuiltInCommandSelector.ascx" %>
<%@ Register TagPrefix="uc" TagName="MethodBindingEditor" Src="~/Web/UI/Dynamic/MethodBindingEditor.ascx" %>
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="ActivityDetailsPage" runat="server" />
<sd:WizardTemplatedPage ID="BuiltInCommandPage" runat="server"><ContentTemplate><uc:BuiltInCommandSelector ID="CommandSelector" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="CommandBindingPage" runat="server"><ContentTemplate><uc:MethodBindingEditor ID="MethodBinding" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<asp:UpdateProgress ID="UpdateProgress" runat="server" />
