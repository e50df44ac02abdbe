<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.Step1, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body>
<form id="Form1" runat="server">
<table>
<tr><td id="error_name" runat="server"></td><td id="error_alias" runat="server"></td><td id="error_desc" runat="server"></td></tr>
</table>
<input type="text" id="WFLang" runat="server" />
<asp:TextBox ID="processName" runat="server" />
<asp:TextBox ID="processAlias" runat="server" />
<asp:TextBox ID="description" runat="server" />
<asp:Button ID="btnNext" runat="server" />
<asp:Button ID="btnNextHelper" runat="server" />
</form>
</body>
</html>
