<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor.DefaultValue, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body>
<form id="Myform" runat="server">
<table>
<tr><td id="TitleTd" runat="server"></td><td id="SubTitleTd" runat="server"></td></tr>
</table>
<input type="text" id="textbox6" runat="server" />
<input type="button" id="DownImg" runat="server" />
<input type="hidden" id="txt6" runat="server" />
<asp:ListBox ID="listbox6" runat="server" />
<input type="text" id="constValue" runat="server" />
<input type="button" id="AdvancedBtn" runat="server" />
<asp:Button ID="BtnUpdate" runat="server" OnClick="BtnUpdate_Click" />
</form>
</body>
</html>
