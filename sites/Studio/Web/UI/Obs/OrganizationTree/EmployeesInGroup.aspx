<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Obs.EmployeesInGroup, SelleZo.Sequence.Design" MasterPageFile="~/Web/UI/Masters/ObsMaster.master" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<asp:Content ContentPlaceHolderID="content" runat="server">
<sf:Grid ID="EmployeesInGroupGrid" runat="server" DataSourceID="EmployeesInGroupDataSource" AllowSorting="true" OnItemCommand="EmployeesInGroupGridItemCommand" OnItemDataBound="EmployeesInGroupGridItemDataBound" OnPreRender="EmployeesInGroupGridPreRender"><MasterTableView DataKeyNames="EmployeeId"><Columns>
<rad:GridBoundColumn UniqueName="LastNameColumn" DataField="LastName" />
<rad:GridBoundColumn UniqueName="FirstNameColumn" DataField="FirstName" />
<rad:GridBoundColumn UniqueName="EmailColumn" DataField="Email" />
<rad:GridBoundColumn UniqueName="IsGroupManagerColumn" DataField="IsGroupManager" />
<rad:GridTemplateColumn UniqueName="RolesColumn"><ItemTemplate><asp:Label ID="RolesLabel" runat="server" /></ItemTemplate></rad:GridTemplateColumn>
<rad:GridHyperLinkColumn UniqueName="MoveToGroupColumn" ImageUrl="~/Web/UI/Resources/Images/grid-move.png" DataNavigateUrlFields="EmployeeId" />
<rad:GridTemplateColumn UniqueName="EditUserColumn"><ItemTemplate><sf:Button ID="EditEmployeeButton" runat="server" /></ItemTemplate></rad:GridTemplateColumn>
<rad:GridTemplateColumn UniqueName="DeleteEmployeeColumn"><ItemTemplate><asp:ImageButton ID="RemoveFromGroupButton" runat="server" CommandName="RemoveFromGroup" /></ItemTemplate></rad:GridTemplateColumn>
</Columns></MasterTableView></sf:Grid>
<sf:DataSource ID="EmployeesInGroupDataSource" runat="server" QueryName="Employees" AutoGenerateWhereClause="true" OnContextCreating="EmployeesInGroupDataSourceContextCreating" OnSelecting="EmployeesInGroupDataSourceSelecting" />
</asp:Content>
