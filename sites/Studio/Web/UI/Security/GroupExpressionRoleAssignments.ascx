<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Security.GroupExpressionRoleAssignments, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<%@ Register TagPrefix="sx" Namespace="SelleZo.Sequence.Web.UI" Assembly="SelleZo.Sequence.Extensions" %>
<asp:UpdatePanel ID="updatePanel" runat="server" />
<sf:Grid ID="GroupExpressionGrid" runat="server" />
<sx:DataManagerControlProxy ID="dmManagerProxy" runat="server" />
<sf:DataSource ID="RolesDataSource" runat="server" />
<rad:RadButton ID="AddGroupExpressionButton" runat="server" />
