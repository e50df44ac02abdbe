<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor.InputValidation, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body>
<form id="Form1" runat="server">
<asp:ScriptManager ID="sm1" runat="server" />
<asp:UpdatePanel ID="pan1" runat="server" />
<asp:RadioButton ID="rdSystem" runat="server" GroupName="ValidationType" AutoPostBack="true" OnCheckedChanged="rdUser_CheckedChanged" />
<asp:RadioButton ID="rdUser" runat="server" GroupName="ValidationType" AutoPostBack="true" OnCheckedChanged="rdUser_CheckedChanged" />
<asp:ListBox ID="lstValidationName" runat="server" AutoPostBack="true" OnSelectedIndexChanged="lstValidationName_SelectedIndexChanged" />
<asp:TextBox ID="txtValName" runat="server" />
<asp:TextBox ID="txtValRegex" runat="server" />
<asp:TextBox ID="txtValMsg" runat="server" />
<asp:Button ID="btnAdd" runat="server" OnClick="btnAdd_Click" />
<asp:Button ID="btnOkay" runat="server" OnClick="btnOkay_Click" />
<asp:Button ID="btnClear" runat="server" OnClick="btnClear_Click" />
</form>
</body>
</html>
