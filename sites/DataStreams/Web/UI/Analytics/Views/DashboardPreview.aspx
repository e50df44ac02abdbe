<%@ Page Language="C#" Inherits="SelleZo.Sequence.DataStreams.Design.Views.DashboardPreview, SelleZo.Sequence.DataStreams.Design" %>
<%@ Register TagPrefix="uc" TagName="DashboardPreviewControl" Src="~/Web/UI/Analytics/Views/DashboardPreviewControl.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="DashboardForm" runat="server">
<uc:DashboardPreviewControl ID="DashboardPreviewControl" runat="server" />
</form>
</body>
</html>
