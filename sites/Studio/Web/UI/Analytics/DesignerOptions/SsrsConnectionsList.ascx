<%@ Control Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.DesignerOptions.SsrsConnectionsList, SelleZo.Sequence.Analytics.Design" %>
<asp:HiddenField ID="NewSsrsConnectionHiddenField" runat="server" />
<asp:Label ID="SsrsConnectionsLabel" runat="server" />
<asp:ListBox ID="SsrsConnectionsListBox" runat="server" />
<asp:RequiredFieldValidator ID="SsrsConnectionRequired" runat="server" ControlToValidate="SsrsConnectionsListBox" />
<asp:Button ID="AddConnectionButton" runat="server" />
<asp:Button ID="EditConnectionButton" runat="server" />
<asp:Button ID="RemoveConnectionButton" runat="server" />
