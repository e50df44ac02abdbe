<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Activities.WebServiceListener.WebServiceOutputActivityWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="MethodBindingEditor" Src="~/Web/UI/Dynamic/MethodBindingEditor.ascx" %>
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="ActivityDetailsPage" runat="server" />
<sd:WizardTemplatedPage ID="MethodBindingPage" runat="server"><ContentTemplate><uc:MethodBindingEditor ID="MethodBinding" runat="server" /><asp:DropDownList ID="InputActivityDropDownList" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<asp:UpdateProgress ID="UpdateProgress1" runat="server" />
