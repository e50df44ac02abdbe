<%@ Page Language="C#" Inherits="SelleZo.Sequence.HotOperations.Web.RoleSelection, SelleZo.Sequence.HotOperations.Web" %>
<asp:Content ContentPlaceHolderID="Content" runat="server">
<asp:Label ID="RoleQuestionLabel" runat="server" />
<asp:HyperLink ID="OpsManagerLink" runat="server" NavigateUrl="OpsManager/Dashboard.aspx" />
<asp:HyperLink ID="TeamLeaderLink" runat="server" NavigateUrl="TeamLeader/Dashboard.aspx" />
</asp:Content>
