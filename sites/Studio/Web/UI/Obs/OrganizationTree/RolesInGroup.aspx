<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Obs.RolesInGroup, SelleZo.Sequence.Design" MasterPageFile="~/Web/UI/Masters/ObsMaster.master" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<asp:Content ContentPlaceHolderID="content" runat="server">
<sf:Grid ID="RolesInGroupGrid" runat="server" OnItemDataBound="RolesInGroupGridItemDataBound"><MasterTableView><EditFormSettings EditFormType="Template"><FormTemplate><sf:ComboBox ID="cmbEmployees" runat="server" DataSourceID="EmployeesNotInGroupDataSource" DataTextField="Name" DataValueField="EmployeeId" /><asp:CustomValidator ID="cmbEmployeesCustomValidator" runat="server" ControlToValidate="cmbEmployees" /><sf:Button ID="InsertButton" runat="server" CommandName="PerformInsert" Text="Insert" /><sf:Button ID="CancelButton" runat="server" CommandName="Cancel" Text="Cancel" CausesValidation="false" /></FormTemplate></EditFormSettings><Columns><rad:GridTemplateColumn UniqueName="EmployeeNameColumn"><ItemTemplate><sf:Label ID="EmployeeName" runat="server" /></ItemTemplate></rad:GridTemplateColumn><rad:GridTemplateColumn UniqueName="RemoveColumn"><ItemTemplate><sf:Button ID="RemoveEmployee" runat="server" OnClick="OnRemoveButtonClick" /></ItemTemplate></rad:GridTemplateColumn></Columns></MasterTableView></sf:Grid>
<asp:Label ID="explanationLabel" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server" />
<sf:DataSource ID="EmployeesNotInGroupDataSource" runat="server" QueryName="Employees" Where="OrganizationId != @GroupId" OnContextCreating="EmployessDataSourceContextCreating" OnSelecting="EmployessDataSourceSelecting" />
<asp:Panel ID="searchPanel" runat="server" />
<sf:TextBox ID="searchTextBox" runat="server" />
<asp:Panel ID="searchButtonPanel" runat="server" />
<input type="button" id="searchButton" runat="server" />
<asp:LinkButton ID="addEmployeeLink" runat="server" OnClick="AddEmployeeLinkClick" />
<sf:Button ID="closeButton" runat="server" />
</asp:Content>
