<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Security.UserExpressionRoleAssignments, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<asp:UpdatePanel ID="updatePanel" runat="server" />
<sf:Grid ID="UserExpressionGrid" runat="server" />
<rad:RadButton ID="AddUserExpressionButton" runat="server" />
