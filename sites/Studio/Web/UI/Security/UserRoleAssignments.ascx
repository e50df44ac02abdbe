<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Security.UserRoleAssignments, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="obs12" Namespace="SelleZo.Sequence.Design.Web.UI.Obs" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<sf:Grid ID="UserGrid" runat="server"><MasterTableView><Columns><rad:GridTemplateColumn><ItemTemplate><asp:Label ID="NameLabel" runat="server" /><asp:Label ID="EmailLabel" runat="server" /><asp:ImageButton ID="DeleteImageButton" runat="server" /></ItemTemplate></rad:GridTemplateColumn></Columns></MasterTableView></sf:Grid>
<obs12:ObsUserPicker ID="UserSearchTextBox" runat="server" />
<asp:UpdatePanel ID="updatePanel" runat="server" />
