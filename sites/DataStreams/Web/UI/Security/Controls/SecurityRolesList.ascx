<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Security.Controls.SecurityRolesList, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<rad:RadGrid ID="PermissionsGrid" runat="server" OnItemDataBound="OnPermissionsGridItemDataBound"><MasterTableView DataKeyNames="Id"><Columns>
<rad:GridBoundColumn UniqueName="Name" DataField="Name" HeaderText="Role" />
<rad:GridBoundColumn UniqueName="Populated" DataField="Populated" HeaderText="Populated" />
<rad:GridTemplateColumn UniqueName="AssignEveryone" HeaderText="Everyone"><ItemTemplate><asp:CheckBox ID="EveryOneChk" runat="server" AutoPostBack="true" OnCheckedChanged="EveryOneChk_CheckedChanged" /></ItemTemplate></rad:GridTemplateColumn>
<rad:GridTemplateColumn UniqueName="Allowed" HeaderText="Allowed"><ItemTemplate><asp:Label ID="Allowed" runat="server" /></ItemTemplate></rad:GridTemplateColumn>
<rad:GridTemplateColumn UniqueName="Denied" HeaderText="Denied"><ItemTemplate><asp:Label ID="Denied" runat="server" /></ItemTemplate></rad:GridTemplateColumn>
<rad:GridTemplateColumn UniqueName="Edit" HeaderText="Assign"><ItemTemplate><asp:ImageButton ID="EditButton" runat="server" ImageUrl="~/Web/UI/Resources/Images/Security/Assign.png" AlternateText="Assign" /></ItemTemplate></rad:GridTemplateColumn>
</Columns></MasterTableView></rad:RadGrid>
