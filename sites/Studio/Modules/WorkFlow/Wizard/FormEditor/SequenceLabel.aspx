<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor.SequenceLabel, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body>
<form id="myform" runat="server">
<table>
<tr><td id="tdTitle" runat="server"></td></tr>
</table>
<textarea id="txtLabel" runat="server"></textarea>
<asp:Button ID="btnNext" runat="server" OnClick="btnNext_Click" />
<div id="HtmlEditor" runat="server"></div>
</form>
</body>
</html>
