<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor.FieldDetails, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body>
<form id="Form1" runat="server">
<table id="MainTable" runat="server"></table>
<table id="properties" runat="server"></table>
<div id="multipleSelection" runat="server"></div>
<div id="titleBold" runat="server"></div>
<div id="fieldsDiv" runat="server"></div>
</form>
</body>
</html>
