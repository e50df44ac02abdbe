<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.WFCategories.AddWorkflowSpace, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body>
<form id="frmAddEmp" runat="server">
<asp:Label ID="lblTitle" runat="server" />
<asp:ListBox ID="lstWorkflows" runat="server" />
<asp:Button ID="btnAdd" runat="server" OnClick="btnAdd_Click" />
<input type="button" id="btnClose" runat="server" />
</form>
</body>
</html>
