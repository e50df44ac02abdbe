<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor.AddSubForm, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body>
<form id="f1" runat="server">
<table>
<tr><td id="Select" runat="server"></td><td id="NoSubTd" runat="server"></td><td id="subFormTd" runat="server"></td></tr>
</table>
<asp:DropDownList ID="FormsName" runat="server" />
<asp:Button ID="btnAdd" runat="server" OnClick="btnAdd_Click" />
</form>
</body>
</html>
