<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Messaging.RecipientGrid, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="expressi9" Namespace="SelleZo.Sequence.Design.Web.UI.Expressions" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<sf:Grid ID="Grid" runat="server"><MasterTableView><Columns><rad:GridTemplateColumn><ItemTemplate><asp:Label ID="TypeLabel" runat="server" /><%-- RecipientEditor: RecipientEditor not placed --%><%-- RoleEditor: RoleEditor not placed --%><%-- HierarchyEditor: HierarchyEditor not placed --%><asp:ImageButton ID="EditButton" runat="server" /><asp:ImageButton ID="gbcDeleteButtonColumn" runat="server" /><asp:ImageButton ID="UpdateButton" runat="server" /><asp:ImageButton ID="PerformInsertButton" runat="server" /></ItemTemplate></rad:GridTemplateColumn></Columns></MasterTableView></sf:Grid>
<sd:ValidationSummary ID="GridValidationSummary" runat="server" />
<expressi9:BusinessRuleExpressionPickerTextBox ID="ConditionPickerTextBox" runat="server" />
<sf:ComboBox ID="MessageBehaviorTypesComboBox" runat="server" />
<sf:Button ID="RemoveButton" runat="server" />
<asp:CustomValidator ID="GridEmptyCustomValidator" runat="server" />
<asp:CustomValidator ID="GridStateCustomValidator" runat="server" />
<asp:CustomValidator ID="GridUniqueRecipientsValidator" runat="server" />
<asp:HiddenField ID="PostBackSourceId" runat="server" />
<asp:HiddenField ID="AddRecipientButtonId" runat="server" />
<asp:HiddenField ID="SelectedDataItemIndex" runat="server" />
<sf:Button ID="AddRecipientButton" runat="server" />
<asp:Panel ID="RecipientTypeContainer" runat="server" />
<asp:LinkButton ID="GroupRecipientItem" runat="server" />
<asp:LinkButton ID="GroupExpressionRecipientItem" runat="server" />
<asp:LinkButton ID="UserRecipientItem" runat="server" />
<asp:LinkButton ID="UserExpressionRecipientItem" runat="server" />
<asp:LinkButton ID="ExtrenalUserRecipientItem" runat="server" />
<asp:LinkButton ID="ProcessRoleRecipientItem" runat="server" />
<asp:LinkButton ID="EmployeeRoleRecipientItem" runat="server" />
