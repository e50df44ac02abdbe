<%@ Control Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.DashboardEditorRibbon, SelleZo.Sequence.Analytics.Design" %>
<asp:Image ID="RenameDashabordImage" runat="server" />
<asp:Image ID="Image1" runat="server" />
<asp:Image ID="Image3" runat="server" />
<asp:Image ID="DeployImage" runat="server" />
