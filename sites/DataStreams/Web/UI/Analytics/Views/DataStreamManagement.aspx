<%@ Page Language="C#" Inherits="SelleZo.Sequence.DataStreams.Design.Views.DataStreamsManagement, SelleZo.Sequence.DataStreams.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<html id="HtmlTag" runat="server">
<head runat="server"></head>
<body>
<form id="form" runat="server">
<rad:RadGrid ID="DataStreamsDefinitionRadGrid" runat="server" OnNeedDataSource="OnDataStreamsDefinitionRadGridNeedDataSource" OnItemDataBound="OnDataStreamsDefinitionRadGridItemDataBound"><MasterTableView><Columns>
<rad:GridHyperLinkColumn UniqueName="Edit" />
<rad:GridBoundColumn UniqueName="Name" DataField="Name" />
<rad:GridBoundColumn UniqueName="Description" DataField="Description" />
<rad:GridBoundColumn UniqueName="Container" DataField="Container" />
<rad:GridButtonColumn UniqueName="ManageVersions" ButtonType="ImageButton" />
<rad:GridButtonColumn UniqueName="Duplicate" ButtonType="ImageButton" />
<rad:GridButtonColumn UniqueName="Delete" ButtonType="ImageButton" />
</Columns></MasterTableView></rad:RadGrid>
<rad:RadScriptManager ID="RadScriptManager" runat="server" />
<asp:Button ID="ExportButton" runat="server" OnClick="OnExportButtonClick" />
<asp:UpdatePanel ID="DataStreamDefinitionUpdatePanel" runat="server" />
<div id="gridTitle" runat="server"></div>
<asp:Label ID="DataStreamsTitleLabel" runat="server" />
<asp:Image ID="ExportImage" runat="server" />
<rad:RadButton ID="AddButton" runat="server"><ContentTemplate><asp:Label ID="AddNewRecordLabel" runat="server" /></ContentTemplate></rad:RadButton>
<rad:RadButton ID="ImportButton" runat="server"><ContentTemplate><asp:Label ID="ImportLabel" runat="server" /></ContentTemplate></rad:RadButton>
<asp:HiddenField ID="ExportSetting" runat="server" />
<asp:Panel ID="ExportSettingsDialog" runat="server" />
<asp:RadioButtonList ID="ExportOptions" runat="server" />
</form>
</body>
</html>
