<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.ChangePassword, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body id="BodyTag" runat="server">
<form id="form1" runat="server">
<asp:Label ID="PasswordLabel" runat="server" />
<asp:TextBox ID="PasswordTextBox" runat="server" />
<asp:Label ID="ConfirmPasswordLabel" runat="server" />
<asp:TextBox ID="ConfirmPasswordTextBox" runat="server" />
<asp:Button ID="btnUpdate" runat="server" OnClick="btnUpdate_Click" />
<input type="submit" id="btnCancel" runat="server" />
</form>
</body>
</html>
