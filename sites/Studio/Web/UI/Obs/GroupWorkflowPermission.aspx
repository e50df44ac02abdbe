<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Obs.GroupWorkflowPermission, SelleZo.Sequence.Design" MasterPageFile="~/Web/UI/Masters/ObsMaster.master" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<asp:Content ContentPlaceHolderID="content" runat="server">
<rad:RadGrid ID="GroupPermissionsGrid" runat="server" OnNeedDataSource="GroupPermissionsGridNeedDataSource" OnItemCreated="GroupPermissionsGridItemCreated" OnItemDataBound="GroupPermissionsGridItemDataBound" OnItemCommand="GroupPermissionsGridItemCommand" OnPreRender="GroupPermissionsGridPreRender"><MasterTableView DataKeyNames="PermissionId"><Columns>
<rad:GridTemplateColumn UniqueName="EditColumn"><ItemTemplate><rad:RadButton ID="EditPermissionsButton" runat="server" /></ItemTemplate></rad:GridTemplateColumn>
<rad:GridBoundColumn UniqueName="WorkflowNameColumn" DataField="WorkflowName" />
<rad:GridBoundColumn UniqueName="AccessColumn" DataField="Access" />
<rad:GridBoundColumn UniqueName="PublicColumn" DataField="Public" />
<rad:GridBoundColumn UniqueName="CascadeColumn" DataField="Cascade" />
<rad:GridTemplateColumn UniqueName="RemoveColumn"><ItemTemplate><asp:ImageButton ID="RemovePermissionButton" runat="server" CommandName="Delete" /></ItemTemplate></rad:GridTemplateColumn>
</Columns></MasterTableView></rad:RadGrid>
<rad:RadButton ID="CloseButton" runat="server" />
</asp:Content>
