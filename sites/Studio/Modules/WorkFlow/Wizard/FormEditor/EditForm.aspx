<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor.EditForm, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body>
<form id="FrmAddForm" runat="server">
<div id="BorderDiv" runat="server"></div>
<div id="BorderDivRTL" runat="server"></div>
</form>
</body>
</html>
