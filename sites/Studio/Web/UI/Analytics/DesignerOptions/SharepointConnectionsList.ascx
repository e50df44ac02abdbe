<%@ Control Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.DesignerOptions.SharepointConnectionsList, SelleZo.Sequence.Analytics.Design" %>
<asp:HiddenField ID="SharepointConnectionIdHidden" runat="server" />
<asp:Label ID="SharepointConnectionsLabel" runat="server" />
<asp:ListBox ID="SharepointConnectionsListBox" runat="server" />
<asp:RequiredFieldValidator ID="SharepointConnectionsRequiredValidator" runat="server" ControlToValidate="SharepointConnectionsListBox" />
<asp:Button ID="AddConnectionButton" runat="server" />
<asp:Button ID="EditConnectionButton" runat="server" />
<asp:Button ID="RemoveConnectionButton" runat="server" />
