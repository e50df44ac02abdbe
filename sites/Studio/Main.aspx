<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Main, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<html>
<head id="Head1" runat="server"></head>
<body>
<form id="Form1" runat="server">
<asp:ScriptManager ID="scriptManager1" runat="server" />
<table id="mainTable" runat="server"></table>
<asp:Image ID="imgLogo" runat="server" />
<rad:RadTextBox ID="userName" runat="server" />
<asp:RequiredFieldValidator ID="userNameRequiredValidator" runat="server" ControlToValidate="userName" ValidationGroup="userNameValidation" ErrorMessage="*" />
<div id="passwordLabel" runat="server"></div>
<rad:RadTextBox ID="password" runat="server" />
<asp:RequiredFieldValidator ID="passwordRequiredValidator" runat="server" ControlToValidate="password" ValidationGroup="passwordValidation" ErrorMessage="*" />
<asp:TextBox ID="txtUserGMT" runat="server" />
<asp:Button ID="SignInButton" runat="server" OnClick="Signin_Click" />
<asp:Label ID="lblValidate" runat="server" />
<asp:TextBox ID="txtResolution" runat="server" />
<rad:RadCodeBlock ID="RadCodeBlock1" runat="server" />
</form>
</body>
</html>
