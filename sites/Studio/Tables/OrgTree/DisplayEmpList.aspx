<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.OrgTree.DisplayEmpList, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body id="BodyTag" runat="server">
<form id="frmLinks" runat="server">
<asp:DataGrid ID="dgData" runat="server"><Columns><asp:TemplateColumn><ItemTemplate><asp:ImageButton ID="btnDelete" runat="server" /><asp:ImageButton ID="btnMTG" runat="server" /></ItemTemplate></asp:TemplateColumn></Columns></asp:DataGrid>
<asp:Button ID="Button1" runat="server" />
<asp:Button ID="btnAdd" runat="server" />
<asp:Label ID="lblTitle" runat="server" />
<asp:TextBox ID="txtSearchCrt" runat="server" />
<asp:TextBox ID="txtSearchField" runat="server" />
<asp:Button ID="btnPostSearch" runat="server" OnClick="btnPostSearch_Click" />
<input type="hidden" id="txtOrgNum" runat="server" />
<input type="hidden" id="txtOrgId" runat="server" />
<input type="hidden" id="txtEmpId" runat="server" />
<input type="hidden" id="txtMethod" runat="server" />
<div id="linksLst" runat="server"></div>
</form>
</body>
</html>
