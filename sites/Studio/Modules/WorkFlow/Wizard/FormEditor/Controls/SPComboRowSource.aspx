<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor.Controls.SPComboRowSource, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body>
<form id="Form1" runat="server">
<asp:DataGrid ID="dgParameters" runat="server"><Columns><asp:TemplateColumn><ItemTemplate><asp:Label ID="lblName" runat="server" /><asp:Label ID="lblType" runat="server" /><asp:Label ID="lblSize" runat="server" /><asp:TextBox ID="txtValue" runat="server" /><input type="button" id="btn3Dots" runat="server" /></ItemTemplate></asp:TemplateColumn></Columns></asp:DataGrid>
<asp:ListBox ID="lstStoredProcedures" runat="server" />
<div id="divScroll" runat="server"></div>
<asp:Button ID="btnNext" runat="server" OnClick="btnNext_Click" />
<input type="hidden" id="hParameters" runat="server" />
<input type="button" id="ExprButton" runat="server" />
</form>
</body>
</html>
