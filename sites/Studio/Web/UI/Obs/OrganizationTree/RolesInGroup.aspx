<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Obs.RolesInGroup, SelleZo.Sequence.Design" MasterPageFile="~/Web/UI/Masters/ObsMaster.master" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<asp:Content ContentPlaceHolderID="content" runat="server">
<sf:Grid ID="RolesInGroupGrid" runat="server"><MasterTableView><Columns><rad:GridTemplateColumn><ItemTemplate><sf:ComboBox ID="cmbEmployees" runat="server" /></ItemTemplate></rad:GridTemplateColumn></Columns></MasterTableView></sf:Grid>
<asp:Label ID="explanationLabel" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server" />
<sf:DataSource ID="EmployeesNotInGroupDataSource" runat="server" />
<asp:Panel ID="searchPanel" runat="server" />
<sf:TextBox ID="searchTextBox" runat="server" />
<asp:Panel ID="searchButtonPanel" runat="server" />
<input type="button" id="searchButton" runat="server" />
<asp:LinkButton ID="addEmployeeLink" runat="server" />
<sf:Button ID="closeButton" runat="server" />
</asp:Content>
