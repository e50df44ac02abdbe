<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Messaging.DynamicMethodMessageAttachmentEditor, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="MethodBindingEditor" Src="~/Web/UI/Dynamic/MethodBindingEditor.ascx" %>
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="SelectFactoryPage" runat="server"><ContentTemplate><asp:DropDownList ID="ProvidersDropDownList" runat="server" /><asp:PlaceHolder ID="ProvidersPh" runat="server" /><uc:MethodBindingEditor ID="MethodBinding" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="BindingsPage" runat="server" />
</sd:WizardForm>
