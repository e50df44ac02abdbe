<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor.SequenceImage, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body>
<form id="UploadForm" runat="server">
<table>
<tr><td id="TitleTd" runat="server"></td></tr>
</table>
<input type="file" id="file1" runat="server" />
<input type="text" id="TargetURL" runat="server" />
<input type="text" id="txtWidth" runat="server" />
<input type="text" id="txtHeight" runat="server" />
<asp:Button ID="CancelBtn" runat="server" OnClick="CancelBtn_Click" />
<asp:Button ID="NextBtn" runat="server" OnClick="NextBtn_Click" />
</form>
</body>
</html>
