<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Activities.Form.FormActivityPasteOptions, SelleZo.Sequence.Design" %>
<asp:HiddenField ID="SelectionHiddenField" runat="server" />
<asp:RadioButton ID="rdoCopyForm" runat="server" />
<asp:RadioButton ID="rdoDoNotCopyForm" runat="server" />
