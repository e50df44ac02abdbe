<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Activities.ExternalServiceConsumer.ExternalServiceConsumerActivityWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="ExternalAssembliesList" Src="~/Web/UI/Externals/ExternalAssembliesList.ascx" %>
<%@ Register TagPrefix="uc" TagName="MethodBindingEditor" Src="~/Web/UI/Dynamic/MethodBindingEditor.ascx" %>
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="ActivityDetailsPage" runat="server" />
<sd:WizardTemplatedPage ID="UseExternalAssemblyPage" runat="server"><ContentTemplate><uc:ExternalAssembliesList ID="ExternalAssembliesList" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="MethodBindingPage" runat="server"><ContentTemplate><uc:MethodBindingEditor ID="MethodBinding" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
