<%@ Page Language="C#" EnableSessionState="false" Inherits="SelleZo.Sequence.Studio.Login, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body>
<form id="Form1" runat="server">
<asp:ImageButton ID="ImageButton1" runat="server" />
<asp:TextBox ID="txtUserName" runat="server" />
<asp:Label ID="lblValidate" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txtUserName" />
<asp:TextBox ID="txtPassword" runat="server" />
<asp:TextBox ID="txtResolution" runat="server" />
<asp:TextBox ID="txtUserGMT" runat="server" />
</form>
</body>
</html>
