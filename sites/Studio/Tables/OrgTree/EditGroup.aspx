<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.OrgTree.EditGroup, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="uc" TagName="GroupPropertiesControl" Src="~/Tables/OrgTree/GroupPropertiesControl.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<uc:GroupPropertiesControl ID="GroupProperties" runat="server" />
</form>
</body>
</html>
