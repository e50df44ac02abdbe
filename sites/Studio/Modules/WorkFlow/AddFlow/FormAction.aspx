<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WorkFlow.AddFlow.FormAction, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body>
<form id="FrmAction" runat="server">
<table>
<tr id="ActivityPropertiesRow" runat="server"><td></td></tr>
<tr id="TrAI" runat="server"><td></td></tr>
<tr id="TrInstancing" runat="server"><td></td></tr>
<tr id="trLinkedAct" runat="server"><td></td></tr>
</table>
<asp:Repeater ID="FieldToolbarItems" runat="server"><ItemTemplate><asp:Literal ID="ContentLiteral" runat="server" /></ItemTemplate></asp:Repeater>
<input type="text" id="txtName" runat="server" />
<input type="text" id="txtAlias" runat="server" />
<textarea id="txtDescription" runat="server"></textarea>
<select id="txtcheckOnce" runat="server"></select>
<select id="SelInstancing" runat="server"></select>
<input type="text" id="DataTbl" runat="server" />
<input type="text" id="LinkedAct" runat="server" />
</form>
</body>
</html>
