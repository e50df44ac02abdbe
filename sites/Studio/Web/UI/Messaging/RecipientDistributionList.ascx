<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Messaging.RecipientDistributionList, SelleZo.Sequence.Design" %>
<asp:UpdatePanel ID="RecipientGridControlsUpdatePanel" runat="server" />
<asp:ListView ID="RecipientGridControls" runat="server" />
<asp:Panel ID="AddDistributionListPanel" runat="server" />
<asp:LinkButton ID="AddDistributionListButton" runat="server" />
