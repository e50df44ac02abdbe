<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Messaging.RecipientPickerListGrid, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="uc" TagName="RecipientPickerListEditor" Src="~/Web/UI/Messaging/RecipientPicker/RecipientPickerListEditor.ascx" %>
<rad:RadGrid ID="SelectedRecipientPickerListGrid" runat="server" />
<asp:UpdatePanel ID="RecipientListUpdatePanel" runat="server" />
<asp:ImageButton ID="MoveUpImageButton" runat="server" />
<asp:ImageButton ID="MoveDownImageButton" runat="server" />
<asp:ImageButton ID="DeleteImageButton" runat="server" />
<uc:RecipientPickerListEditor ID="RecipientPickerListEditor" runat="server" />
<asp:Button ID="AddListButton" runat="server" />
