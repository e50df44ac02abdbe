<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Activities.RestServiceConsumer.RestServiceConsumerActivityWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="MethodBindingEditor" Src="~/Web/UI/Dynamic/MethodBindingEditor.ascx" %>
<%@ Register TagPrefix="uc" TagName="RestConsumersList" Src="~/Web/UI/ServiceModel/RestConsumersList.ascx" %>
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="ActivityDetailsPage" runat="server"><ContentTemplate><uc:RestConsumersList ID="ConsumersList" runat="server" /><uc:MethodBindingEditor ID="MethodBinding" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="UseExistingRestServicePage" runat="server" />
<sd:WizardTemplatedPage ID="MethodBindingPage" runat="server" />
</sd:WizardForm>
