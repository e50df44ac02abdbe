<%@ Control Language="C#" Inherits="SelleZo.Sequence.Flowtime.Controls.Design.FormViewerVirtualFileSelector, SelleZo.Sequence.Flowtime.Controls" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<asp:TextBox ID="FormVirtualPathTextBox" runat="server" OnTextChanged="OnFormVirtualPathTextBoxTextChanged" />
<asp:Button ID="FormVirtualPathButton" runat="server" OnClick="OnFormVirtualPathButtonClick" />
<input type="button" id="openVirtualPathWindowButton" runat="server" />
<rad:RadWindow ID="VirtualPathWindow" runat="server" />
<asp:UpdatePanel ID="FileSystemUpdatePanel" runat="server"><ContentTemplate>
<asp:Label ID="PathLabelLabel" runat="server" />
<asp:TextBox ID="LookinTextBox" runat="server" />
<asp:ImageButton ID="FolderUpImageButton" runat="server" OnClick="OnFolderUpImageButtonClick" />
<rad:RadListView ID="FileSystemListView" runat="server" OnItemDataBound="OnFileSystemListViewItemDataBound" OnItemCommand="OnFileSystemListViewItemCommand">
<ItemTemplate>
<asp:HyperLink ID="FileSystemItemHyperLink" runat="server">
<asp:Image ID="FileSystemItemImage" runat="server" />
<asp:Label ID="FileSystemItemLabel" runat="server" />
</asp:HyperLink>
<asp:HiddenField ID="FileSystemItemHidden" runat="server" />
<asp:Button ID="FileSystemItemSelectButton" runat="server" CommandName="ItemSelected" />
</ItemTemplate>
</rad:RadListView>
</ContentTemplate></asp:UpdatePanel>
