<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Messaging.RecipientGrid, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="expressi9" Namespace="SelleZo.Sequence.Design.Web.UI.Expressions" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<sd:ValidationSummary ID="GridValidationSummary" runat="server" />
<expressi9:BusinessRuleExpressionPickerTextBox ID="ConditionPickerTextBox" runat="server" />
<sf:ComboBox ID="MessageBehaviorTypesComboBox" runat="server" />
<sf:Button ID="RemoveButton" runat="server" />
<sf:Grid ID="Grid" runat="server" />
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
