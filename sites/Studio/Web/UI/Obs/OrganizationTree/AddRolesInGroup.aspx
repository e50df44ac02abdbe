<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Obs.AddRolesInGroup, SelleZo.Sequence.Design" MasterPageFile="~/Web/UI/Masters/ObsMaster.master" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<asp:Content ContentPlaceHolderID="content" runat="server">
<rad:RadListView ID="RolesListView" runat="server"><ItemTemplate><asp:CheckBox ID="RoleCheckBox" runat="server" /><asp:HiddenField ID="RoleIdHidden" runat="server" /><asp:Panel ID="RoleWrapper" runat="server" /></ItemTemplate></rad:RadListView>
<asp:Literal ID="PageDescriptionLiteral" runat="server" />
<asp:Label ID="EmployeesSelectionLabel" runat="server" />
<asp:Panel ID="EmployeeSearchPanel" runat="server" />
<asp:TextBox ID="EmployeeSearchTextBox" runat="server" />
<asp:UpdatePanel ID="EmployeesUpdatePanel" runat="server" />
<rad:RadListBox ID="AvailableEmployeesListBox" runat="server" />
<rad:RadListBox ID="SelectedEmployeesListBox" runat="server" />
<asp:CustomValidator ID="SelectedEmployeesValidator" runat="server" />
<asp:Label ID="RolesSelectionLabel" runat="server" />
<asp:UpdatePanel ID="ButtonsUpdatePanel" runat="server" />
<sf:Button ID="SaveRolesButton" runat="server" />
<sf:Button ID="BackButton" runat="server" />
</asp:Content>
