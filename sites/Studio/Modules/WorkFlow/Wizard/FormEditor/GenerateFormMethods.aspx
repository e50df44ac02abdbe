<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor.GenerateFormMethods, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body>
<form id="Form1" runat="server">
<asp:Label ID="Label1" runat="server" />
<asp:Label ID="lblWebServiceFile" runat="server" />
<asp:TextBox ID="txtWebServiceFile" runat="server" />
<asp:Button ID="BtnPublish" runat="server" OnClick="BtnPublish_Click" />
</form>
</body>
</html>
