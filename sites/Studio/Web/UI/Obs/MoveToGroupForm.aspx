<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Obs.MoveToGroupForm, SelleZo.Sequence.Design" MasterPageFile="~/Web/UI/Masters/ObsMaster.master" %>
<%@ Register TagPrefix="obs12" Namespace="SelleZo.Sequence.Design.Web.UI.Obs" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<%@ Register TagPrefix="sx" Namespace="SelleZo.Sequence.Web.UI" Assembly="SelleZo.Sequence.Extensions" %>
<asp:Content ContentPlaceHolderID="content" runat="server">
<sx:DataManagerControl ID="dmDataManager" runat="server" OnDataContextManagerCreating="dmDataManager_DataContextManagerCreating" />
<obs12:OrganizationTree ID="organizationTree" runat="server" />
<asp:TextBox ID="OrganizationNameTextBox" runat="server" />
<asp:Label ID="EmployeeRolesLabel" runat="server" />
<sf:ComboBox ID="EmployeeRolesComboBox" runat="server" OnDataBound="EmployeeRolesComboBox_DataBound" />
<sf:DataSource ID="dsEmployeeRoles" runat="server" />
<asp:CheckBox ID="GroupManagerCheckBox" runat="server" />
<sf:Button ID="OkButton" runat="server" OnClick="OkButton_Click" />
<sf:Button ID="btnCancel" runat="server" />
<asp:HiddenField ID="SelectedOrganizationIdHiddenField" runat="server" />
<asp:HiddenField ID="EmployeeIdHiddenField" runat="server" />
<asp:HiddenField ID="OldOrganizationIdHiddenField" runat="server" />
</asp:Content>
