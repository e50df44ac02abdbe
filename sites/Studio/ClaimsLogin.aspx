<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.ClaimsLogin, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:Repeater ID="IdentityProvidersRepeater" runat="server" OnItemCreated="IdentityProvidersRepeater_ItemCreated" OnItemDataBound="IdentityProvidersRepeater_ItemDataBound"><ItemTemplate><asp:HyperLink ID="ProviderLink" runat="server" /></ItemTemplate></asp:Repeater>
<asp:Literal ID="WelcomeLiteral" runat="server" />
<asp:Literal ID="SignInFailedLiteral" runat="server" />
</form>
</body>
</html>
