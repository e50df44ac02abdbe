<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Messaging.RecipientDistributionList, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="RecipientGrid" Src="~/Web/UI/Messaging/RecipientGrid.ascx" %>
<asp:ListView ID="RecipientGridControls" runat="server"><LayoutTemplate><asp:PlaceHolder ID="itemPlaceholder" runat="server" /></LayoutTemplate><ItemTemplate><uc:RecipientGrid ID="RecipientGridControl" runat="server" /></ItemTemplate></asp:ListView>
<asp:UpdatePanel ID="RecipientGridControlsUpdatePanel" runat="server" />
<asp:Panel ID="AddDistributionListPanel" runat="server" />
<asp:LinkButton ID="AddDistributionListButton" runat="server" />
