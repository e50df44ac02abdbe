<%@ Page Language="C#" Inherits="SelleZo.Sequence.Runtime.Web.UI.Pages.Analytics, SelleZo.Sequence.Runtime.Web.UI" %>
<%@ Register TagPrefix="ft" TagName="DataStreamSelector" Src="~/_controltemplates/Flowtime/DataStreamSelector.ascx" %>
<%@ Register TagPrefix="ft" TagName="AnalyticsDashboardControl" Src="~/_controltemplates/Flowtime/AnalyticsDashboardControl.ascx" %>
<asp:Content ContentPlaceHolderID="Content" runat="server">
<ft:DataStreamSelector ID="DataStreamSelector" runat="server" />
<ft:AnalyticsDashboardControl ID="AnalyticsDashboardControl" runat="server" />
</asp:Content>
