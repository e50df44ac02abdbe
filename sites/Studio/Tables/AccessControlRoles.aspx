<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.AccessControlRoles, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<html>
<head runat="server"></head>
<body id="body" runat="server">
<form id="form1" runat="server">
<rad:RadScriptManager ID="RadScriptManager1" runat="server" />
<rad:RadGrid ID="rolesTableGridView" runat="server" />
<div id="mainContainer" runat="server"></div>
<asp:Button ID="exportButton" runat="server" />
<div id="gridTitle" runat="server"></div>
<asp:Label ID="tableNameLabel" runat="server" />
<asp:Image ID="exportImage" runat="server" />
<sf:Button ID="addButton" runat="server" /><asp:Label ID="addNewRecordLabel" runat="server" />
<asp:HiddenField ID="exportSetting" runat="server" />
<asp:Panel ID="exportSettingsDialog" runat="server" />
<asp:RadioButtonList ID="exportOptions" runat="server" />
</form>
</body>
</html>
