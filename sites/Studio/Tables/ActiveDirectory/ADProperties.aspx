<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.ActiveDirectory.ADProperties, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<html>
<head runat="server"></head>
<body>
<form id="Form1" runat="server">
<asp:ScriptManager ID="PageScriptManager" runat="server" />
<rad:RadGrid ID="dgProperties" runat="server" OnItemDataBound="dgProperties_ItemDataBound"><MasterTableView><Columns><rad:GridTemplateColumn><ItemTemplate><asp:Label ID="lblPropertyName" runat="server" /><asp:Label ID="lblPropertyADSyntax" runat="server" /><asp:Label ID="lblPropertySQLType" runat="server" /><asp:CheckBox ID="chkMultiValued" runat="server" /><asp:CheckBox ID="chkSelect" runat="server" /></ItemTemplate></rad:GridTemplateColumn></Columns></MasterTableView></rad:RadGrid>
<input type="hidden" id="hdU" runat="server" />
<input type="hidden" id="hdP" runat="server" />
<asp:Button ID="btnFinish" runat="server" OnClick="btnFinish_Click" />
</form>
</body>
</html>
