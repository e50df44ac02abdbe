<%@ Control Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.DesignerOptions.ConnectionSettings, SelleZo.Sequence.Analytics.Design" %>
<asp:Label ID="Label1" runat="server" />
<asp:TextBox ID="SharepointConnectionNameTextBox" runat="server" />
<asp:HiddenField ID="SharepointConnectionIdHidden" runat="server" />
<asp:Button ID="OpenSharepointConnectionsButton" runat="server" />
<asp:Label ID="Label2" runat="server" />
<asp:TextBox ID="SsrsConnectionNameTextBox" runat="server" />
<asp:RequiredFieldValidator ID="SsrsConnectionRequiredValidator" runat="server" ControlToValidate="SsrsConnectionNameTextBox" />
<asp:HiddenField ID="SsrsConnectionIdHidden" runat="server" />
<asp:Button ID="OpenReportingServiceConnectionsButton" runat="server" />
