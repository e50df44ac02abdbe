<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.OrgTree.ResAdmin.AddRolesInGroup, SelleZo.Sequence.Studio" MasterPageFile="~/ObsMaster.Master" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<asp:Content ContentPlaceHolderID="content" runat="server">
<rad:RadListView ID="RolesListView" runat="server" OnItemDataBound="RolesListViewItemDataBound"><ItemTemplate><asp:CheckBox ID="RoleCheckBox" runat="server" /><asp:HiddenField ID="RoleIdHidden" runat="server" /><asp:Panel ID="RoleWrapper" runat="server" /></ItemTemplate></rad:RadListView>
<asp:Literal ID="PageDescriptionLiteral" runat="server" />
<asp:Label ID="EmployeesSelectionLabel" runat="server" />
<asp:Panel ID="EmployeeSearchPanel" runat="server" />
<asp:TextBox ID="EmployeeSearchTextBox" runat="server" AutoPostBack="true" OnTextChanged="EmployeeSearchTextBoxTextChanged" />
<asp:UpdatePanel ID="EmployeesUpdatePanel" runat="server" />
<rad:RadListBox ID="AvailableEmployeesListBox" runat="server" AllowTransfer="true" TransferToID="SelectedEmployeesListBox" OnItemDataBound="AvailableEmployeesListBoxItemDataBound" OnDataBound="OnAvailableMembersDataBound" OnTransferring="SourceRadListBox_Transferring"><HeaderTemplate><asp:Label ID="AvailableEmployeesLabel" runat="server" /></HeaderTemplate></rad:RadListBox>
<rad:RadListBox ID="SelectedEmployeesListBox" runat="server"><HeaderTemplate><asp:Label ID="SelectedEmployeesLabel" runat="server" /></HeaderTemplate></rad:RadListBox>
<asp:CustomValidator ID="SelectedEmployeesValidator" runat="server" OnServerValidate="SelectedEmployeesValidatorServerValidate" />
<sf:DataSource ID="EmployeesDataSource" runat="server" OnContextCreating="EmployeesDataSourceContextCreating" OnSelecting="EmployeesDataSourceSelecting" />
<asp:Label ID="RolesSelectionLabel" runat="server" />
<asp:UpdatePanel ID="ButtonsUpdatePanel" runat="server" />
<sf:Button ID="SaveRolesButton" runat="server" OnClick="SaveRolesButtonClick" /><asp:Label ID="SaveRolesButtonLabel" runat="server" />
<sf:Button ID="BackButton" runat="server" /><asp:Label ID="BackButtonLabel" runat="server" />
</asp:Content>
