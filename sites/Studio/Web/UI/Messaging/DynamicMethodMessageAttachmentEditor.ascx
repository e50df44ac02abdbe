<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Messaging.DynamicMethodMessageAttachmentEditor, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="SelectFactoryPage" runat="server" />
<sd:WizardTemplatedPage ID="BindingsPage" runat="server" />
</sd:WizardForm>
