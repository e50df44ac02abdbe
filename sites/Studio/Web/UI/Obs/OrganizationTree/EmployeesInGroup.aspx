<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Obs.EmployeesInGroup, SelleZo.Sequence.Design" MasterPageFile="~/Web/UI/Masters/ObsMaster.master" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<asp:Content ContentPlaceHolderID="content" runat="server">
<sf:Grid ID="EmployeesInGroupGrid" runat="server"><MasterTableView><Columns><rad:GridTemplateColumn><ItemTemplate><sf:Button ID="EditEmployeeButton" runat="server" /><asp:Label ID="RolesLabel" runat="server" /></ItemTemplate></rad:GridTemplateColumn></Columns></MasterTableView></sf:Grid>
<sf:DataSource ID="EmployeesInGroupDataSource" runat="server" />
</asp:Content>
