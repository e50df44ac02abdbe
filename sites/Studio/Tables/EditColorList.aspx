<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.EditColorList, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<table id="tblMain" runat="server">
<tr><td id="TOPTitle" runat="server"></td><td id="table5" runat="server"></td><td id="tableBottomCell" runat="server"></td></tr>
</table>
<table id="tableBottom" runat="server"></table>
<asp:GridView ID="colorGrid" runat="server" AutoGenerateColumns="false" OnRowDeleting="OnColorGridRowDeleting"><Columns><asp:TemplateField><ItemTemplate><rad:RadColorPicker ID="colorPicker" runat="server" /></ItemTemplate></asp:TemplateField><asp:TemplateField><ItemTemplate><asp:ImageButton ID="btnDelete" runat="server" CommandName="Delete" /></ItemTemplate></asp:TemplateField></Columns></asp:GridView>
<asp:UpdatePanel ID="UpdatePanel1" runat="server" />
<asp:Button ID="btnAdd" runat="server" OnClick="OnAddClick" />
<asp:Button ID="btnClose" runat="server" />
</form>
</body>
</html>
