<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.CodeEditor.SelectSnippet, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<rad:RadTreeView ID="FolderTreeView" runat="server" OnNodeClick="OnFolderTreeViewNodeClick" OnNodeExpand="OnFolderTreeViewNodeExpand" />
<rad:RadGrid ID="SnippetsGrid" runat="server" AutoGenerateColumns="false" OnNeedDataSource="OnSnippetsGridNeedDataSource"><ClientSettings><Selecting AllowRowSelect="true" /></ClientSettings><MasterTableView DataKeyNames="Id"><Columns><rad:GridBoundColumn DataField="Title" HeaderText="Title" UniqueName="Title" /><rad:GridBoundColumn DataField="Shortcut" HeaderText="Shortcut" UniqueName="Shortcut" /><rad:GridBoundColumn DataField="Description" HeaderText="Description" UniqueName="Description" /></Columns></MasterTableView></rad:RadGrid>
<rad:RadAjaxLoadingPanel ID="AjaxLoadingPanel" runat="server" />
