<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.Step2, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"><title id="tagTitle" runat="server"></title></head>
<body>
<form id="form1" runat="server">
</form>
</body>
</html>
