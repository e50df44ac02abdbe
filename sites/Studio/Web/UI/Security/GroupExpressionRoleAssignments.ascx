<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Security.GroupExpressionRoleAssignments, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="expressi9" Namespace="SelleZo.Sequence.Design.Web.UI.Expressions" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<%@ Register TagPrefix="sx" Namespace="SelleZo.Sequence.Web.UI" Assembly="SelleZo.Sequence.Extensions" %>
<sf:Grid ID="GroupExpressionGrid" runat="server"><MasterTableView><Columns><rad:GridTemplateColumn><ItemTemplate><expressi9:ExpressionPickerTextBox ID="ExpressionTextbox" runat="server" /><asp:CheckBox ID="IncludeChildrenCheckBox" runat="server" /><sf:ComboBox ID="RolesInGroupComboBox" runat="server" /><asp:ImageButton ID="DeleteImageButton" runat="server" /><asp:CustomValidator ID="RolesInGroupCustomValidator" runat="server" /><asp:ValidationSummary ID="RolesInGroupValidationSummary" runat="server" /></ItemTemplate></rad:GridTemplateColumn></Columns></MasterTableView></sf:Grid>
<asp:UpdatePanel ID="updatePanel" runat="server" />
<sx:DataManagerControlProxy ID="dmManagerProxy" runat="server" />
<sf:DataSource ID="RolesDataSource" runat="server" />
<rad:RadButton ID="AddGroupExpressionButton" runat="server" />
