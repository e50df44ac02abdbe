<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Security.GroupRoleAssignments, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="obs12" Namespace="SelleZo.Sequence.Design.Web.UI.Obs" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<%@ Register TagPrefix="sx" Namespace="SelleZo.Sequence.Web.UI" Assembly="SelleZo.Sequence.Extensions" %>
<obs12:ObsGroupPicker ID="GroupSearchTextBox" runat="server" />
<asp:UpdatePanel ID="updatePanel" runat="server" />
<sf:Grid ID="GroupGrid" runat="server" />
<sx:DataManagerControlProxy ID="dmManagerProxy" runat="server" />
<sf:DataSource ID="RolesDataSource" runat="server" />
