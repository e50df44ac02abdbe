<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.OrgTree.OrgTreeContent, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body id="body" runat="server">
<form id="Form1" runat="server">
<table id="MainFrame" runat="server"></table>
<asp:Table ID="CH0" runat="server" />
<asp:HyperLink ID="hpCompany" runat="server" />
</form>
</body>
</html>
