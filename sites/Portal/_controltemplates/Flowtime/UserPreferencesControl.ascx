<%@ Control Language="C#" Inherits="SelleZo.Sequence.Flowtime.Controls.UserPreferencesControl, SelleZo.Sequence.Flowtime.Controls" %>
<asp:Panel ID="UserPreferencesContainerPanel" runat="server">
<asp:HyperLink ID="DelegationsLink" runat="server" />
<asp:LinkButton ID="GeneralSettingsButton" runat="server" />
<asp:HyperLink ID="ManageSharingLink" runat="server" />
</asp:Panel>
