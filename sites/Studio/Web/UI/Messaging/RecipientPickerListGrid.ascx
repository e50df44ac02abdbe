<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Messaging.RecipientPickerListGrid, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<%@ Register TagPrefix="uc" TagName="RecipientPickerListEditor" Src="~/Web/UI/Messaging/RecipientPicker/RecipientPickerListEditor.ascx" %>
<rad:RadGrid ID="SelectedRecipientPickerListGrid" OnNeedDataSource="OnSelectedRecipientPickerListGridNeedDataSource" OnItemDataBound="OnSelectedRecipientPickerListGridItemDataBound" OnSelectedIndexChanged="OnSelectedRecipientPickerListGridSelectedIndexChanged" runat="server"><MasterTableView AutoGenerateColumns="false"><Columns><rad:GridTemplateColumn UniqueName="Value"><ItemTemplate><asp:LinkButton ID="SelectButton" CommandName="Select" CausesValidation="false" runat="server"><sf:Label ID="ValueLabel" runat="server" /></asp:LinkButton></ItemTemplate></rad:GridTemplateColumn></Columns></MasterTableView></rad:RadGrid>
<asp:UpdatePanel ID="RecipientListUpdatePanel" runat="server" />
<asp:ImageButton ID="MoveUpImageButton" AlternateText="Move up" Enabled="false" OnClick="OnMoveUpImageButtonClick" runat="server" />
<asp:ImageButton ID="MoveDownImageButton" AlternateText="Move down" Enabled="false" OnClick="OnMoveDownImageButtonClick" runat="server" />
<asp:ImageButton ID="DeleteImageButton" AlternateText="Delete" Enabled="false" OnClick="OnDeleteImageButtonClick" runat="server" />
<uc:RecipientPickerListEditor ID="RecipientPickerListEditor" runat="server" />
<asp:Button ID="AddListButton" Text="Add list" OnClick="OnAddListButtonClick" runat="server" />
