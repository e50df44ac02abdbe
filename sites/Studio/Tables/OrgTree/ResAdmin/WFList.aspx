<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.OrgTree.ResAdmin.WFList, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body id="BodyTag" runat="server">
<form id="wfListForm" runat="server">
<table>
<tr><td id="tdHeader" runat="server"></td><td id="tdTitleLeft" runat="server"></td><td id="tdTitleRight" runat="server"></td><td id="tdPerm" runat="server"></td><td id="tdCascade" runat="server"></td><td id="tdPublic" runat="server"></td></tr>
</table>
<asp:ListBox ID="WFListBox" runat="server" />
<select id="selectWF" runat="server"></select>
<select id="Perm" runat="server"></select>
<select id="Cascade" runat="server"></select>
<input type="checkbox" id="chkSub" runat="server" />
<asp:Button ID="ButUpdate" runat="server" OnClick="ButUpdate_Click" />
<input type="button" id="ButCancel" runat="server" />
<input type="hidden" id="EntireOrg" runat="server" />
<input type="hidden" id="selectedWf" runat="server" />
</form>
</body>
</html>
