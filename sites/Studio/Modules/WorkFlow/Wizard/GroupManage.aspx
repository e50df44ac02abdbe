<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.GroupManage, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body>
<form id="Form1" runat="server">
<asp:DropDownList ID="drpGroups" runat="server" AutoPostBack="true" OnSelectedIndexChanged="drpGroups_SelectedIndexChanged" />
<asp:Button ID="btnDeleteGroup" runat="server" OnClick="btnDeleteGroup_Click" />
<asp:TextBox ID="txtGroupName" runat="server" />
<asp:Button ID="btnNewGroup" runat="server" OnClick="btnNewGroup_Click" />
<asp:ListBox ID="drpWfactList" runat="server" OnPreRender="drpWfactList_PreRender" />
<asp:ListBox ID="drpGroupActList" runat="server" />
<asp:Button ID="btnSender" runat="server" OnClick="btnSender_Click" />
<asp:Button ID="btnDelete" runat="server" OnClick="btnDelete_Click" />
</form>
</body>
</html>
