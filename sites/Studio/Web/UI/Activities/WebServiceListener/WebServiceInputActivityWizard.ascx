<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Activities.WebServiceListener.WebServiceInputActivityWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="MethodBindingEditor" Src="~/Web/UI/Dynamic/MethodBindingEditor.ascx" %>
<%@ Register TagPrefix="uc" TagName="WsListenersList" Src="~/Web/UI/Web/Services/WsListenersList.ascx" %>
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="ActivityDetailsPage" runat="server"><ContentTemplate><uc:WsListenersList ID="WsListenersList" runat="server" /><uc:MethodBindingEditor ID="MethodBinding" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="UseExistingWebServicePage" runat="server" />
<sd:WizardTemplatedPage ID="MethodBindingPage" runat="server" />
</sd:WizardForm>
<asp:UpdateProgress ID="UpdateProgress1" runat="server" />
