<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor.InputValidation, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body>
<form id="Form1" runat="server">
<asp:ScriptManager ID="sm1" runat="server" />
<asp:UpdatePanel ID="pan1" runat="server" />
<asp:RadioButton ID="rdSystem" runat="server" />
<asp:RadioButton ID="rdUser" runat="server" />
<asp:ListBox ID="lstValidationName" runat="server" />
<asp:TextBox ID="txtValName" runat="server" />
<asp:TextBox ID="txtValRegex" runat="server" />
<asp:TextBox ID="txtValMsg" runat="server" />
<asp:Button ID="btnAdd" runat="server" />
<asp:Button ID="btnOkay" runat="server" />
<asp:Button ID="btnClear" runat="server" />
</form>
</body>
</html>
