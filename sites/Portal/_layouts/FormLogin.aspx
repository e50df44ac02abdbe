<%@ Page Language="C#" Inherits="SelleZo.Sequence.Runtime.Web.UI.FormLogin, SelleZo.Sequence.Runtime.Web.UI" %>
<html>
<head id="Head1" runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="scriptManager1" runat="server" />
<table id="mainTable" runat="server">
<tr><td>
<asp:Image ID="imgLogo" runat="server" ImageUrl="data:image/gif;base64,R0lGODlhAQABAIAAAAAAAP///yH5BAEAAAAALAAAAAABAAEAAAIBRAA7" AlternateText="" />
<asp:TextBox ID="UserName" runat="server" />
<asp:RequiredFieldValidator ID="UserNameReqFieldValidator" runat="server" ControlToValidate="UserName" />
<asp:TextBox ID="Password" runat="server" TextMode="Password" />
<asp:RequiredFieldValidator ID="PasswordReqFieldValidator" runat="server" ControlToValidate="Password" />
<asp:TextBox ID="txtUserGMT" runat="server" />
<asp:Button ID="SignInButton" runat="server" OnClick="loginButton_Click" />
<asp:Label ID="lblValidate" runat="server" />
</td></tr>
</table>
</form>
</body>
</html>
