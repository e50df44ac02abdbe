<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor.editFormContinous, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body>
<form id="Form1" runat="server">
<table id="tableActivity" runat="server">
<tr id="rowLable" runat="server"><td></td></tr>
<tr id="rowActivity" runat="server"><td></td></tr>
<tr><td id="updateCell" runat="server"></td></tr>
</table>
<table id="DataTbl" runat="server"></table>
<input type="button" id="Next" runat="server" />
</form>
</body>
</html>
