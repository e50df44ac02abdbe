<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WorkFlow.Monitoring_Module.ShowCaptionOfSPParameter, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body id="body" runat="server">
<form id="form1" runat="server">
<table>
<tr><td id="topTableTdLeft" runat="server"></td><td id="tableBottom" runat="server"></td></tr>
</table>
<asp:DataGrid ID="dgData" runat="server" AutoGenerateColumns="false" AllowPaging="true" OnItemDataBound="dgData_ItemDataBound" OnPageIndexChanged="dgData_PageIndexChanged"><Columns><asp:BoundColumn DataField="fldId" Visible="false" /><asp:BoundColumn DataField="Caption" /><asp:BoundColumn DataField="Languages" /><asp:BoundColumn DataField="codeLng" Visible="false" /><asp:TemplateColumn><ItemTemplate><asp:ImageButton ID="btnDelete" runat="server" /></ItemTemplate></asp:TemplateColumn></Columns></asp:DataGrid>
<div id="noItemsDiv" runat="server"></div>
<asp:Label ID="lblNoItems" runat="server" />
<input type="button" id="BtnAddNew" runat="server" />
<asp:Button ID="btnClose" runat="server" OnClick="btnClose_Click" />
<input type="hidden" id="txtLng" runat="server" />
<input type="hidden" id="txtMethod" runat="server" />
</form>
</body>
</html>
