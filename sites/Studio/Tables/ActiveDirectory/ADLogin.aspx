<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.ActiveDirectory.ADLogin, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body>
<form id="Form1" runat="server">
<asp:Label ID="lblUserName" runat="server" />
<asp:Label ID="lblUsernameExp" runat="server" />
<asp:TextBox ID="txtUserName" runat="server" />
<asp:Label ID="lblPassword" runat="server" />
<asp:Label ID="lblPasswordExp" runat="server" />
<asp:TextBox ID="txtPassword" runat="server" />
</form>
</body>
</html>
