<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Security.Controls.EmployeePicker, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="obs12" Namespace="SelleZo.Sequence.Design.Web.UI.Obs" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<sf:Grid ID="UserGrid" runat="server" OnItemDataBound="UserGrid_ItemDataBound" OnDeleteCommand="UserGrid_DeleteCommand"><MasterTableView><Columns><rad:GridTemplateColumn><ItemTemplate><sf:Label ID="NameLabel" runat="server" /><sf:Label ID="EmailLabel" runat="server" /><asp:ImageButton ID="DeleteImageButton" runat="server" CommandName="Delete" /></ItemTemplate></rad:GridTemplateColumn></Columns></MasterTableView></sf:Grid>
<obs12:ObsUserPicker ID="UserSearchTextBox" runat="server" SearchBoxWidth="100%" AutoPostBack="true" OnUserFound="UserSearchTextBox_UserFound" />
<asp:UpdatePanel ID="updatePanel" runat="server" />
