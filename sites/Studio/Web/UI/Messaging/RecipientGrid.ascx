<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Messaging.RecipientGrid, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="expressi9" Namespace="SelleZo.Sequence.Design.Web.UI.Expressions" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<sf:Grid ID="Grid" runat="server" OnNeedDataSource="OnGridNeedDataSource" OnItemCreated="OnGridItemCreated" OnItemDataBound="OnGridItemDataBound" OnDataBound="OnGridDataBound" OnInsertCommand="OnGridInsertCommand" OnEditCommand="OnGridEditCommand" OnUpdateCommand="OnGridUpdateCommand" OnCancelCommand="OnGridCancelCommand" OnDeleteCommand="OnGridDeleteCommand"><MasterTableView AutoGenerateColumns="false"><Columns><rad:GridTemplateColumn UniqueName="Type"><ItemTemplate><asp:Label ID="TypeLabel" runat="server" /></ItemTemplate></rad:GridTemplateColumn><rad:GridTemplateColumn UniqueName="Recipient" /><rad:GridTemplateColumn UniqueName="Role" /><rad:GridTemplateColumn UniqueName="Hierarchy" /><rad:GridTemplateColumn UniqueName="Commands"><ItemTemplate><asp:ImageButton ID="EditButton" AlternateText="Edit" CommandName="Edit" runat="server" /><asp:ImageButton ID="gbcDeleteButtonColumn" AlternateText="Delete" CommandName="Delete" runat="server" /></ItemTemplate><EditItemTemplate><asp:ImageButton ID="UpdateButton" AlternateText="Update" CommandName="Update" runat="server" /><asp:ImageButton ID="PerformInsertButton" AlternateText="Insert" CommandName="PerformInsert" runat="server" /><asp:ImageButton ID="CancelButton" AlternateText="Cancel" CommandName="Cancel" CausesValidation="false" runat="server" /><asp:ImageButton ID="gbcDeleteButtonColumn" AlternateText="Delete" CommandName="Delete" runat="server" /></EditItemTemplate></rad:GridTemplateColumn></Columns></MasterTableView></sf:Grid>
<sd:ValidationSummary ID="GridValidationSummary" runat="server" />
<expressi9:BusinessRuleExpressionPickerTextBox ID="ConditionPickerTextBox" OnBusinessRuleExpressionChanged="OnBusinessRuleExpressionChanged" runat="server" />
<sf:ComboBox ID="MessageBehaviorTypesComboBox" OnSelectedIndexChanged="OnMessageBehaviorTypesComboBoxSelectedIndexChanged" runat="server" />
<sf:Button ID="RemoveButton" Text="Remove" CommandName="Delete" CausesValidation="false" runat="server" />
<asp:CustomValidator ID="GridEmptyCustomValidator" OnServerValidate="OnGridEmptyServerValidate" runat="server" />
<asp:CustomValidator ID="GridStateCustomValidator" ErrorMessage="Update or cancel the recipient being edited first." OnServerValidate="OnGridStateServerValidate" runat="server" />
<asp:CustomValidator ID="GridUniqueRecipientsValidator" ErrorMessage="The recipient is already in the list." OnServerValidate="OnGridUniqueRecipientValidate" runat="server" />
<asp:HiddenField ID="PostBackSourceId" runat="server" />
<asp:HiddenField ID="AddRecipientButtonId" runat="server" />
<asp:HiddenField ID="SelectedDataItemIndex" runat="server" />
<sf:Button ID="AddRecipientButton" Text="Add" runat="server" />
<asp:Panel ID="RecipientTypeContainer" runat="server">
<asp:LinkButton ID="GroupRecipientItem" Text="Group" CommandArgument="SelleZo.Sequence.Messaging.DepartmentRecipient, SelleZo.Sequence" OnClick="OnAddRecipientItemClick" runat="server" />
<asp:LinkButton ID="GroupExpressionRecipientItem" Text="Group Expression" CommandArgument="SelleZo.Sequence.Messaging.ExpressionDepartmentRecipient, SelleZo.Sequence" OnClick="OnAddRecipientItemClick" runat="server" />
<asp:LinkButton ID="UserRecipientItem" Text="User" CommandArgument="SelleZo.Sequence.Messaging.UserRecipient, SelleZo.Sequence" OnClick="OnAddRecipientItemClick" runat="server" />
<asp:LinkButton ID="UserExpressionRecipientItem" Text="User Expression" CommandArgument="SelleZo.Sequence.Messaging.ExpressionUserRecipient, SelleZo.Sequence" OnClick="OnAddRecipientItemClick" runat="server" />
<asp:LinkButton ID="ExtrenalUserRecipientItem" Text="External User" CommandArgument="SelleZo.Sequence.Messaging.ExternalRecipient, SelleZo.Sequence" OnClick="OnAddRecipientItemClick" runat="server" />
<asp:LinkButton ID="ProcessRoleRecipientItem" Text="Process Role" CommandArgument="SelleZo.Sequence.Messaging.ProcessRoleRecipient, SelleZo.Sequence" OnClick="OnAddRecipientItemClick" runat="server" />
<asp:LinkButton ID="EmployeeRoleRecipientItem" Text="Employee Role" CommandArgument="SelleZo.Sequence.Messaging.ObsRoleRecipient, SelleZo.Sequence" OnClick="OnAddRecipientItemClick" runat="server" />
</asp:Panel>
