<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Activities.WcfServiceConsumer.WcfServiceConsumerActivityWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="MethodBindingEditor" Src="~/Web/UI/Dynamic/MethodBindingEditor.ascx" %>
<%@ Register TagPrefix="uc" TagName="WcfConsumersList" Src="~/Web/UI/ServiceModel/WcfConsumersList.ascx" %>
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="ActivityDetailsPage" runat="server" />
<sd:WizardTemplatedPage ID="UseExistingWcfServicePage" runat="server"><ContentTemplate><uc:WcfConsumersList ID="ConsumersList" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="MethodBindingPage" runat="server"><ContentTemplate><uc:MethodBindingEditor ID="MethodBinding" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
