<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Statistics.StatisticsWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="EditStatisticExpression" Src="~/Web/UI/Statistics/EditStatisticExpression.ascx" %>
<%@ Register TagPrefix="uc" TagName="StatisticDetails" Src="~/Web/UI/Statistics/StatisticDetails.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="PageScriptManager" runat="server" />
<sd:WizardForm ID="wizardForm" runat="server" OnNextButtonClick="NextButton_Click" OnFinishButtonClick="FinishButton_Click">
<sd:WizardTemplatedPage ID="WizardPage1" runat="server" Title="Statistic - Details"><ContentTemplate>
<uc:StatisticDetails ID="statisticDetails" runat="server" /><sd:WizardButton ID="DetailsNextButton" runat="server" ButtonType="Next" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="editStatisticPage" runat="server" Title="Statistic - Expression"><ContentTemplate>
<uc:EditStatisticExpression ID="createStatistic" runat="server" /><sd:WizardButton ID="ExpressionBackButton" runat="server" ButtonType="Back" CausesValidation="false" /><sd:WizardButton ID="Finish" runat="server" ButtonType="Finish" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<sd:ValidationSummary ID="PageValidationSummary" runat="server" />
<asp:UpdatePanel ID="statisticsPanel" runat="server" />
<asp:UpdateProgress ID="UpdateProgress1" runat="server" />
</form>
</body>
</html>
