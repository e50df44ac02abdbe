<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.CodeEditor.SelectSnippet, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<rad:RadGrid ID="SnippetsGrid" runat="server" />
<rad:RadTreeView ID="FolderTreeView" runat="server" />
<rad:RadAjaxLoadingPanel ID="AjaxLoadingPanel" runat="server" />
