<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor.Controls.SPComboFields, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body>
<form id="Form1" runat="server">
<asp:ListBox ID="lstSPFields" runat="server" />
<asp:TextBox ID="txtSelectedField" runat="server" />
<asp:Button ID="btnFinish" runat="server" OnClick="btnFinish_Click" />
</form>
</body>
</html>
