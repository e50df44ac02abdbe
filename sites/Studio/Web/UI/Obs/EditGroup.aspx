<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Obs.EditGroup, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="GroupPropertiesControl" Src="~/Web/UI/Obs/GroupPropertiesControl.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<uc:GroupPropertiesControl ID="GroupProperties" runat="server" />
</form>
</body>
</html>
