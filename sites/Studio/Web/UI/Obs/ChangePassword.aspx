<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Obs.ChangePassword, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<html>
<head runat="server"></head>
<body id="BodyTag" runat="server">
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager" runat="server" />
<asp:Label ID="PasswordLabel" runat="server" />
<asp:TextBox ID="PasswordTextBox" runat="server" />
<asp:Label ID="ConfirmPasswordLabel" runat="server" />
<asp:TextBox ID="ConfirmPasswordTextBox" runat="server" />
<sf:Button ID="btnUpdate" runat="server" />
<sf:Button ID="btnCancel" runat="server" />
</form>
</body>
</html>
