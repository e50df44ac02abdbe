<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Security.Controls.GroupPicker, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="obs12" Namespace="SelleZo.Sequence.Design.Web.UI.Obs" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<sf:Grid ID="GroupGrid" runat="server" OnItemDataBound="GroupGrid_ItemDataBound" OnDeleteCommand="GroupGrid_DeleteCommand"><MasterTableView><Columns><rad:GridTemplateColumn><ItemTemplate><sf:Label ID="NameLabel" runat="server" /><sf:Label ID="PathLabel" runat="server" /><asp:ImageButton ID="DeleteImageButton" runat="server" CommandName="Delete" /></ItemTemplate></rad:GridTemplateColumn></Columns></MasterTableView></sf:Grid>
<obs12:ObsGroupPicker ID="GroupSearchTextBox" runat="server" SearchBoxWidth="100%" AutoPostBack="true" OnGroupFound="GroupSearchTextBox_GroupFound" />
<asp:UpdatePanel ID="updatePanel" runat="server" />
