<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.DataStreamsManagement, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<html id="HtmlTag" runat="server">
<head runat="server"></head>
<body>
<form id="form" runat="server">
<rad:RadScriptManager ID="RadScriptManager" runat="server" />
<rad:RadGrid ID="DataStreamsDefinitionRadGrid" runat="server" OnNeedDataSource="OnDataStreamsDefinitionRadGridNeedDataSource" OnItemDataBound="OnDataStreamsDefinitionRadGridItemDataBound"><MasterTableView DataKeyNames="Id"><Columns><rad:GridButtonColumn UniqueName="Edit" ButtonType="ImageButton" /><rad:GridBoundColumn DataField="Name" /><rad:GridBoundColumn DataField="Description" /><rad:GridButtonColumn UniqueName="ManageVersions" ButtonType="ImageButton" /><rad:GridButtonColumn UniqueName="Delete" ButtonType="ImageButton" /></Columns></MasterTableView></rad:RadGrid>
<asp:Button ID="ExportButton" runat="server" OnClick="OnExportButtonClick" />
<asp:UpdatePanel ID="DataStreamDefinitionUpdatePanel" runat="server" />
<div id="gridTitle" runat="server"></div>
<asp:Label ID="DataStreamsTitleLabel" runat="server" />
<asp:Image ID="ExportImage" runat="server" />
<sf:Button ID="AddButton" runat="server" /><asp:Label ID="AddNewRecordLabel" runat="server" />
<sf:Button ID="ImportButton" runat="server" /><asp:Label ID="ImportLabel" runat="server" />
<asp:HiddenField ID="ExportSetting" runat="server" />
<asp:Panel ID="ExportSettingsDialog" runat="server" />
<asp:RadioButtonList ID="ExportOptions" runat="server" />
</form>
</body>
</html>
