<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Messaging.RecipientsList, SelleZo.Sequence.Design" %>
<asp:ListView ID="recipientsList" runat="server"><LayoutTemplate><asp:PlaceHolder ID="itemPlaceholder" runat="server" /></LayoutTemplate><ItemTemplate><asp:TextBox ID="recipientsTextBox" runat="server" /><asp:TextBox ID="conditionsTextBox" runat="server" /><asp:DropDownList ID="messageBehaviorTypesDropDown" runat="server" /><asp:Button ID="recipientsExpressionButton" runat="server" /><asp:Button ID="conditionsExpressionButton" runat="server" /><asp:ImageButton ID="ibtnRemove" runat="server" /><asp:Panel ID="recipientRow" runat="server" /></ItemTemplate></asp:ListView>
<asp:UpdatePanel ID="recipicentListUpdatePanel" runat="server" />
<asp:LinkButton ID="addDistributionButton" runat="server" />
<asp:Button ID="refreshRecipientsButton" runat="server" />
<input type="hidden" id="returnValueHidden" runat="server" />
