<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.OrgTree.ResAdmin.GroupWorkflowPermission, SelleZo.Sequence.Studio" MasterPageFile="~/ObsMaster.Master" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<asp:Content ContentPlaceHolderID="content" runat="server">
<rad:RadGrid ID="GroupPermissionsGrid" runat="server"><MasterTableView><Columns><rad:GridTemplateColumn><ItemTemplate><rad:RadButton ID="EditPermissionsButton" runat="server" /><asp:HyperLink ID="AddPermissionHyperLink" runat="server" /></ItemTemplate></rad:GridTemplateColumn></Columns></MasterTableView></rad:RadGrid>
<rad:RadButton ID="CloseButton" runat="server" />
</asp:Content>
