<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Messaging.RecipientPicker.RecipientPickerListEditor, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="recipien14" Namespace="SelleZo.Sequence.Design.Web.UI.Messaging.RecipientPicker" Assembly="SelleZo.Sequence.Design" %>
<asp:Label ID="ListNameLabel" runat="server" />
<asp:TextBox ID="ListNameTextBox" runat="server" />
<asp:RequiredFieldValidator ID="ListNameRequiredFieldValidator" ControlToValidate="ListNameTextBox" runat="server" />
<asp:Label ID="ListTypeLabel" runat="server" />
<asp:DropDownList ID="ListTypeDropDownList" runat="server" />
<asp:Panel ID="ListEditorPanel" runat="server" />
<recipien14:AllUsersRecipientPickerListEditor ID="AllUserEditor" runat="server" />
<recipien14:AllDepartmentsRecipientPickerListEditor ID="AllDepartmentsEditor" runat="server" />
<recipien14:AllOrganizationRolesRecipientPickerListEditor ID="AllRolesEditor" runat="server" />
<recipien14:CurrentUserDepartmentRecipientRecipientPickerListEditor ID="UserDepartmentsUsersEditor" runat="server" />
<recipien14:CurrentUserDepartmentRecipientPickerListEditor ID="UserDepartmentsEditor" runat="server" />
<recipien14:ExpressionUserRecipientPickerListEditor ID="ExpressionUserEditor" runat="server" />
<recipien14:ExpressionDepartmentRecipientPickerListEditor ID="ExpressionDepartmentEditor" runat="server" />
<recipien14:PredefinedUserRecipientsPickerListEditor ID="PredefinedUsersEditor" runat="server" />
<recipien14:PredefinedDepartmentsRecipientPickerListEditor ID="PredefinedDepartmentsEditor" runat="server" />
<recipien14:PredefinedDepartmentsMembersRecipientPickerListEditor ID="PredefinedDepartmentsMembersEditor" runat="server" />
<recipien14:PredefinedOrganizationRolesRecipientPickerListEditor ID="PredefinedOrgRoleEditor" runat="server" />
