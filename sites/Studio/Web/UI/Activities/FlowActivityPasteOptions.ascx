<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Activities.FlowActivityPasteOptions, SelleZo.Sequence.Design" %>
<asp:RadioButton ID="rdoCopyLinks" runat="server" />
<asp:RadioButton ID="rdoDoNotCopyLinks" runat="server" />
