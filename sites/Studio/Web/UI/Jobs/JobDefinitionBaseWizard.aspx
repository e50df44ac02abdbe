<%@ Page Language="C#" Inherits="SelleZo.Sequence.Jobs.Design.Web.UI.JobDefinitionBaseWizard, SelleZo.Sequence.Jobs.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
</form>
</body>
</html>
