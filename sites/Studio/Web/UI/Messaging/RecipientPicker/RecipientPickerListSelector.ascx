<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Messaging.RecipientPicker.RecipientPickerListSelector, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="obs12" Namespace="SelleZo.Sequence.Design.Web.UI.Obs" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="UserRecipientPicker" Src="~/Web/UI/Messaging/RecipientPicker/UserRecipientPicker.ascx" %>
<sd:GridView ID="RecipientsGridView" runat="server"><Columns><asp:TemplateField><ItemTemplate><asp:TextBox ID="RecipientTextBox" runat="server" /><asp:ImageButton ID="RemoveImageButton" runat="server" /></ItemTemplate></asp:TemplateField></Columns></sd:GridView>
<asp:UpdatePanel ID="UpdatePanel1" runat="server" />
<asp:Panel ID="UserPickerPanel" runat="server" />
<uc:UserRecipientPicker ID="UserPicker" runat="server" />
<obs12:ObsTree ID="ObsTree" runat="server" />
<asp:Panel ID="RecipientListBoxContainer" runat="server" />
<asp:ListBox ID="RecipientListBox" runat="server" />
<asp:UpdatePanel ID="UpdatePanel2" runat="server" />
<sd:ValidationSummary ID="ValidationSummary1" runat="server" />
<asp:Button ID="AddRecipientButton" runat="server" />
<input type="hidden" id="HiddenRecipientValue" runat="server" />
<asp:UpdatePanel ID="UpdatePanel3" runat="server" />
