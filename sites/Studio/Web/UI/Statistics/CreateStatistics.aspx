<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Statistics.CreateStatistics, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="EditStatisticExpression" Src="~/Web/UI/Statistics/EditStatisticExpression.ascx" %>
<%@ Register TagPrefix="uc" TagName="StatisticCreationMethod" Src="~/Web/UI/Statistics/StatisticCreationMethod.ascx" %>
<%@ Register TagPrefix="uc" TagName="StatisticDetails" Src="~/Web/UI/Statistics/StatisticDetails.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="PageScriptManager" runat="server" />
<sd:WizardForm ID="wizardForm" runat="server" OnNextButtonClick="NextButton_Click" OnFinishButtonClick="FinishButton_Click">
<sd:WizardTemplatedPage ID="WizardPage1" runat="server" Title="New statistic"><ContentTemplate>
<uc:StatisticCreationMethod ID="statisticCreationMethod" runat="server" /><sd:WizardButton ID="MethodNextButton" runat="server" ButtonType="Next" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="WizardPage2" runat="server" Title="New statistic - Details"><ContentTemplate>
<uc:StatisticDetails ID="statisticDetails" runat="server" /><sd:WizardButton ID="DetailsBackButton" runat="server" ButtonType="Back" CausesValidation="false" /><sd:WizardButton ID="DetailsNextButton" runat="server" ButtonType="Next" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="editStatisticPage" runat="server" Title="New statistic - Expression"><ContentTemplate>
<uc:EditStatisticExpression ID="createStatistic" runat="server" /><sd:WizardButton ID="ExpressionBackButton" runat="server" ButtonType="Back" CausesValidation="false" /><sd:WizardButton ID="Finish" runat="server" ButtonType="Finish" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<asp:UpdatePanel ID="statisticsPanel" runat="server" />
<sd:ValidationSummary ID="PageValidationSummary" runat="server" />
</form>
</body>
</html>
