<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Security.UserExpressionRoleAssignments, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="expressi9" Namespace="SelleZo.Sequence.Design.Web.UI.Expressions" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<sf:Grid ID="UserExpressionGrid" runat="server"><MasterTableView><Columns><rad:GridTemplateColumn><ItemTemplate><expressi9:ExpressionPickerTextBox ID="ExpressionTextbox" runat="server" /><asp:ImageButton ID="DeleteImageButton" runat="server" /></ItemTemplate></rad:GridTemplateColumn></Columns></MasterTableView></sf:Grid>
<asp:UpdatePanel ID="updatePanel" runat="server" />
<rad:RadButton ID="AddUserExpressionButton" runat="server" />
