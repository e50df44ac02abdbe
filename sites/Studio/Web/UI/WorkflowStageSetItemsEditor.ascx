<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.WorkflowStageSetItemsEditor, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<asp:Label ID="SetNameLabel" runat="server" />
<asp:TextBox ID="SetNameTextBox" runat="server" />
<asp:RequiredFieldValidator ID="SetNameRequired" ControlToValidate="SetNameTextBox" runat="server" />
<asp:CustomValidator ID="SetNameUnique" runat="server" ControlToValidate="SetNameTextBox" OnServerValidate="SetNameUniqueServerValidate" />
<asp:CustomValidator ID="UniqueStageNameValidator" runat="server" />
<asp:UpdatePanel ID="ItemUpdatePanel" runat="server" />
<rad:RadGrid ID="ItemsGrid" runat="server" AutoGenerateColumns="false" OnNeedDataSource="ItemsGridNeedDataSource" OnItemDataBound="ItemsGridItemDataBound"><ClientSettings><Selecting AllowRowSelect="true" /></ClientSettings><MasterTableView><Columns><rad:GridTemplateColumn UniqueName="NameColumn"><ItemTemplate><rad:RadTextBox ID="NameTextBox" runat="server" /></ItemTemplate></rad:GridTemplateColumn><rad:GridTemplateColumn UniqueName="PercentageColumn"><ItemTemplate><rad:RadNumericTextBox ID="PercentageTextBox" runat="server" /></ItemTemplate></rad:GridTemplateColumn></Columns></MasterTableView></rad:RadGrid>
<asp:Button ID="UpButton" runat="server" Text="Up" CausesValidation="false" OnClick="UpButtonClick" />
<asp:Button ID="DownButton" runat="server" Text="Down" CausesValidation="false" OnClick="DownButtonClick" />
<asp:Button ID="DeleteButton" runat="server" Text="Delete" CausesValidation="false" OnClick="DeleteButtonClick" />
<rad:RadButton ID="AddOptionButton" runat="server" CausesValidation="false" OnClick="AddOptionButtonClick" />
