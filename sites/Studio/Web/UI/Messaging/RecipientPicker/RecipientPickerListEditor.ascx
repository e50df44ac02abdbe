<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Messaging.RecipientPicker.RecipientPickerListEditor, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="recipien13" Namespace="SelleZo.Sequence.Design.Web.UI.Messaging.RecipientPicker" Assembly="SelleZo.Sequence.Design" %>
<asp:Label ID="ListNameLabel" runat="server" />
<asp:TextBox ID="ListNameTextBox" runat="server" />
<asp:RequiredFieldValidator ID="ListNameRequiredFieldValidator" runat="server" />
<asp:Label ID="ListTypeLabel" runat="server" />
<asp:DropDownList ID="ListTypeDropDownList" runat="server" />
<asp:Panel ID="ListEditorPanel" runat="server" />
<recipien13:AllUsersRecipientPickerListEditor ID="AllUserEditor" runat="server" />
<recipien13:AllDepartmentsRecipientPickerListEditor ID="AllDepartmentsEditor" runat="server" />
<recipien13:AllOrganizationRolesRecipientPickerListEditor ID="AllRolesEditor" runat="server" />
<recipien13:CurrentUserDepartmentRecipientRecipientPickerListEditor ID="UserDepartmentsUsersEditor" runat="server" />
<recipien13:CurrentUserDepartmentRecipientPickerListEditor ID="UserDepartmentsEditor" runat="server" />
<recipien13:ExpressionUserRecipientPickerListEditor ID="ExpressionUserEditor" runat="server" />
<recipien13:ExpressionDepartmentRecipientPickerListEditor ID="ExpressionDepartmentEditor" runat="server" />
<recipien13:PredefinedUserRecipientsPickerListEditor ID="PredefinedUsersEditor" runat="server" />
<recipien13:PredefinedDepartmentsRecipientPickerListEditor ID="PredefinedDepartmentsEditor" runat="server" />
<recipien13:PredefinedDepartmentsMembersRecipientPickerListEditor ID="PredefinedDepartmentsMembersEditor" runat="server" />
<recipien13:PredefinedOrganizationRolesRecipientPickerListEditor ID="PredefinedOrgRoleEditor" runat="server" />
