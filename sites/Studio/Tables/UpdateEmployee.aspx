<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Obs.UpdateEmployee, SelleZo.Sequence.Design" MasterPageFile="~/ObsMaster.Master" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<%@ Register TagPrefix="sx" Namespace="SelleZo.Sequence.Web.UI" Assembly="SelleZo.Sequence.Extensions" %>
<asp:Content ContentPlaceHolderID="content" runat="server">
<sx:DataManagerControl ID="dmDataManager" runat="server" OnDataContextManagerCreating="dmDataManager_DataContextManagerCreating" />
<asp:Label ID="FirstNameLabel" runat="server" />
<asp:TextBox ID="FirstNameTextBox" runat="server" />
<asp:Label ID="LastNameLabel" runat="server" />
<asp:TextBox ID="LastNameTextBox" runat="server" />
<asp:Label ID="TitleLabel" runat="server" />
<sf:ComboBox ID="TitleComboBox" runat="server" />
<sf:DataSource ID="EmployeeTitles" runat="server" />
<asp:Label ID="DomainLabel" runat="server" />
<asp:TextBox ID="DomainTextBox" runat="server" />
<asp:Label ID="TimeZoneLabel" runat="server" />
<sf:ComboBox ID="TimeZoneComboBox" runat="server" />
<asp:CheckBox ID="ActiveCheckBox" runat="server" />
<asp:Label ID="EmailLabel" runat="server" />
<asp:TextBox ID="EmailTextBox" runat="server" />
<asp:Label ID="CalendarLabel" runat="server" />
<sf:ComboBox ID="CalendarComboBox" runat="server" />
<asp:Label ID="UILanguageLabel" runat="server" />
<sf:ComboBox ID="UILanguageComboBox" runat="server" />
<sf:DataSource ID="Languages" runat="server" />
<asp:Label ID="UserNameLabel" runat="server" />
<asp:TextBox ID="UserNameTextBox" runat="server" />
<asp:PlaceHolder ID="ChangePasswordPlaceHolder" runat="server" />
<asp:Label ID="PasswordLabel" runat="server" />
<asp:LinkButton ID="ChangePasswordLinkButton" runat="server" />
<asp:PlaceHolder ID="SetPasswordPlaceHolder" runat="server" />
<asp:Label ID="SetPasswordLabel" runat="server" />
<asp:TextBox ID="SetPasswordTextBox" runat="server" />
<asp:Label ID="ConfirmPasswordLabel" runat="server" />
<asp:TextBox ID="ConfirmPasswordTextBox" runat="server" />
<asp:CheckBox ID="GlobalAdministratorCheckBox" runat="server" />
<asp:Image ID="EmployeeImage" runat="server" />
<sf:AsyncFileUpload ID="EmployeeImageAsyncUpload" runat="server" />
<asp:LinkButton ID="RemoveImageLinkButton" runat="server" />
<asp:HiddenField ID="RemoveImageHidden" runat="server" />
<sf:Button ID="SaveButton" runat="server" />
<sf:Button ID="btnClose" runat="server" />
<asp:Panel ID="EditRolesPanel" runat="server" />
<asp:Label ID="EditEmployeesRoleNoteLabel" runat="server" />
<asp:HyperLink ID="RolesManagementHyperLink" runat="server" />
</asp:Content>
