<%@ Page Language="C#" Inherits="SelleZo.Sequence.DataStreams.Design.Views.Visuals.VisualDefinitionWizard, SelleZo.Sequence.DataStreams.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
</form>
</body>
</html>
