<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.OrgTree.MoveToGroupForm, SelleZo.Sequence.Studio" MasterPageFile="~/ObsMaster.Master" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<%@ Register TagPrefix="st" Namespace="SelleZo.Sequence.Studio.Controls" Assembly="SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="sx" Namespace="SelleZo.Sequence.Web.UI" Assembly="SelleZo.Sequence.Extensions" %>
<asp:Content ContentPlaceHolderID="content" runat="server">
<sx:DataManagerControl ID="dmDataManager" runat="server" />
<st:OrganizationTree ID="organizationTree" runat="server" />
<asp:TextBox ID="OrganizationNameTextBox" runat="server" />
<asp:Label ID="EmployeeRolesLabel" runat="server" />
<sf:ComboBox ID="EmployeeRolesComboBox" runat="server" />
<sf:DataSource ID="dsEmployeeRoles" runat="server" />
<asp:CheckBox ID="GroupManagerCheckBox" runat="server" />
<sf:Button ID="OkButton" runat="server" />
<input type="button" id="btnCancel" runat="server" />
<asp:HiddenField ID="SelectedOrganizationIdHiddenField" runat="server" />
<asp:HiddenField ID="EmployeeIdHiddenField" runat="server" />
<asp:HiddenField ID="OldOrganizationIdHiddenField" runat="server" />
</asp:Content>
