<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Statistics.StepStatistics, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="StatisticsList" Src="~/Web/UI/Statistics/StatisticsList.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="wizardForm" runat="server">
<sd:WizardTemplatedPage ID="statisticsStartPage" runat="server"><ContentTemplate><uc:StatisticsList ID="StatisticsLst" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<asp:UpdatePanel ID="statisticsPanel" runat="server" />
</form>
</body>
</html>
