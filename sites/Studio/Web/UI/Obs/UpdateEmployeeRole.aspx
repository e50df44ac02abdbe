<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Obs.UpdateEmployeeRole, SelleZo.Sequence.Design" MasterPageFile="~/Web/UI/Tables/TableUpdatePage.master" %>
<asp:Content ContentPlaceHolderID="titleHolder" runat="server">
<asp:Label ID="lblTableName" runat="server" />
<asp:Label ID="lblName" runat="server" />
<asp:TextBox ID="txtName" runat="server" />
<asp:RequiredFieldValidator ID="NameRequiredFieldValidator" ControlToValidate="txtName" runat="server" />
<asp:RegularExpressionValidator ID="NameSpecialCharacter" ControlToValidate="txtName" runat="server" />
<asp:Label ID="lblRoleDescription" runat="server" />
<asp:TextBox ID="txtRoleDescription" runat="server" />
<asp:RequiredFieldValidator ID="RoleDescriptionRequiredFieldValidator" ControlToValidate="txtRoleDescription" runat="server" />
<asp:Label ID="lblRemarks" runat="server" />
<asp:TextBox ID="txtRemarks" runat="server" />
<asp:Label ID="lblIsDistinct" runat="server" />
<asp:CheckBox ID="chkIsDistinct" runat="server" />
</asp:Content>
