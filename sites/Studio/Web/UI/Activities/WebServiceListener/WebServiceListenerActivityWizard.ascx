<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Activities.WebServiceListener.WebServiceListenerActivityWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="MethodBindingEditor" Src="~/Web/UI/Dynamic/MethodBindingEditor.ascx" %>
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="ActivityDetailsPage" runat="server"><ContentTemplate><uc:MethodBindingEditor ID="MethodBinding" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="UseExistingWebServicePage" runat="server" />
<sd:WizardTemplatedPage ID="MethodBindingPage" runat="server" />
</sd:WizardForm>
<asp:UpdateProgress ID="UpdateProgress1" runat="server" />
