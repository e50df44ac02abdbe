<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor.ScriptsWizard, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body>
<form id="Form1" runat="server">
<asp:DropDownList ID="SelFields" runat="server" />
<textarea id="TxtActionInfo" runat="server"></textarea>
<select id="SelEventType" runat="server"></select>
</form>
</body>
</html>
