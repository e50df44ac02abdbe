<%@ Page Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.DesignerOptions.DashboardDesignerOptions, SelleZo.Sequence.Analytics.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="ConnectionSettings" Src="~/Web/UI/Analytics/DesignerOptions/ConnectionSettings.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="DesignerOptionsWizardForm" runat="server" OnFinishButtonClick="OnFinishButtonClick">
<sd:WizardTemplatedPage ID="ConnectionSettingsPage" runat="server"><ContentTemplate><uc:ConnectionSettings ID="ConnectionsSettings" runat="server" /></ContentTemplate><FooterTemplate><sd:WizardButton ID="FinishButton" runat="server" ButtonType="Finish" /></FooterTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
