<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.GroupManage, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body>
<form id="Form1" runat="server">
<asp:DropDownList ID="drpGroups" runat="server" />
<asp:Button ID="btnDeleteGroup" runat="server" />
<asp:TextBox ID="txtGroupName" runat="server" />
<asp:Button ID="btnNewGroup" runat="server" />
<asp:ListBox ID="drpWfactList" runat="server" />
<asp:ListBox ID="drpGroupActList" runat="server" />
<asp:Button ID="btnSender" runat="server" />
<asp:Button ID="btnDelete" runat="server" />
</form>
</body>
</html>
