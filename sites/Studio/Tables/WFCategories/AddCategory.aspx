<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.WFCategories.AddCategory, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body id="body" runat="server">
<form id="addCategoryForm" runat="server">
<asp:Label ID="lblTitle" runat="server" />
<asp:Label ID="lblName" runat="server" />
<asp:TextBox ID="txt0" runat="server" />
<asp:Button ID="Add" runat="server" OnClick="Add_Click" />
<input type="button" id="reset1" runat="server" />
</form>
</body>
</html>
