<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Obs.AddRolesInGroup, SelleZo.Sequence.Design" MasterPageFile="~/Web/UI/Masters/ObsMaster.master" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<asp:Content ContentPlaceHolderID="content" runat="server">
<rad:RadListView ID="RolesListView" runat="server" OnItemDataBound="RolesListViewItemDataBound"><ItemTemplate><asp:Panel ID="RoleWrapper" runat="server"><asp:CheckBox ID="RoleCheckBox" runat="server" /><asp:HiddenField ID="RoleIdHidden" runat="server" /></asp:Panel></ItemTemplate></rad:RadListView>
<asp:Literal ID="PageDescriptionLiteral" runat="server" />
<asp:Label ID="EmployeesSelectionLabel" runat="server" />
<asp:Panel ID="EmployeeSearchPanel" runat="server" />
<asp:TextBox ID="EmployeeSearchTextBox" runat="server" OnTextChanged="EmployeeSearchTextBoxTextChanged" />
<sf:DataSource ID="EmployeesDataSource" runat="server" QueryName="Employees" OnContextCreating="EmployeesDataSourceContextCreating" OnSelecting="EmployeesDataSourceSelecting" />
<asp:UpdatePanel ID="EmployeesUpdatePanel" runat="server" />
<rad:RadListBox ID="AvailableEmployeesListBox" runat="server" DataTextField="Name" DataValueField="EmployeeId" AllowTransfer="true" AutoPostBackOnTransfer="true" TransferToID="SelectedEmployeesListBox" OnItemDataBound="AvailableEmployeesListBoxItemDataBound" OnDataBound="OnAvailableMembersDataBound" OnTransferring="SourceRadListBox_Transferring"><HeaderTemplate><asp:Label ID="AvailableEmployeesLabel" runat="server" /></HeaderTemplate></rad:RadListBox>
<rad:RadListBox ID="SelectedEmployeesListBox" runat="server"><HeaderTemplate><asp:Label ID="SelectedEmployeesLabel" runat="server" /></HeaderTemplate></rad:RadListBox>
<asp:CustomValidator ID="SelectedEmployeesValidator" ErrorMessage="Select at least one employee." runat="server" OnServerValidate="SelectedEmployeesValidatorServerValidate" />
<asp:Label ID="RolesSelectionLabel" runat="server" />
<asp:UpdatePanel ID="ButtonsUpdatePanel" runat="server" />
<sf:Button ID="SaveRolesButton" runat="server" OnClick="SaveRolesButtonClick"><ContentTemplate><asp:Label ID="SaveRolesButtonLabel" runat="server" /></ContentTemplate></sf:Button>
<sf:Button ID="BackButton" runat="server"><ContentTemplate><asp:Label ID="BackButtonLabel" runat="server" /></ContentTemplate></sf:Button>
</asp:Content>
