<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Links.LinkPropertiesGrid, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="WorkflowElementPropertiesGrid" Src="~/Web/UI/WorkflowElementPropertiesGrid.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<uc:WorkflowElementPropertiesGrid ID="Pg" runat="server" />
</form>
</body>
</html>
