<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.AccessControlRoles, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<html>
<head runat="server"></head>
<body id="body" runat="server">
<form id="form1" runat="server">
<rad:RadScriptManager ID="RadScriptManager1" runat="server" />
<rad:RadGrid ID="rolesTableGridView" runat="server" OnItemDataBound="OnLookUpTableGridViewItemDataBound" OnItemCommand="OnLookUpTableGridViewItemCommand" OnDeleteCommand="OnLookUpTableGridViewDeleteCommand"><MasterTableView DataKeyNames="UniqueId"><Columns><rad:GridBoundColumn DataField="Name" HeaderText="Name" /><rad:GridBoundColumn DataField="Allowed" HeaderText="Allowed" /><rad:GridBoundColumn DataField="Denied" HeaderText="Denied" /><rad:GridButtonColumn UniqueName="Edit" ButtonType="ImageButton" /><rad:GridButtonColumn UniqueName="Duplicate" ButtonType="ImageButton" CommandName="Duplicate" /><rad:GridButtonColumn UniqueName="Delete" ButtonType="ImageButton" CommandName="Delete" /></Columns></MasterTableView></rad:RadGrid>
<div id="mainContainer" runat="server"></div>
<asp:Button ID="exportButton" runat="server" OnClick="OnExportButtonClick" />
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
