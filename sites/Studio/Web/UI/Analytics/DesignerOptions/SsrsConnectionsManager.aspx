<%@ Page Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.DesignerOptions.SsrsConnectionsManager, SelleZo.Sequence.Analytics.Design" %>
<%@ Register TagPrefix="uc" TagName="SsrsConnectionsList" Src="~/Web/UI/Analytics/DesignerOptions/SsrsConnectionsList.ascx" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="SSRSConnectionWizardForm" runat="server">
<sd:WizardTemplatedPage ID="MainPage" runat="server"><ContentTemplate><uc:SsrsConnectionsList ID="ConnectionsList" runat="server" /><asp:Button ID="FinishButton" runat="server" Text="Finish" OnClick="OnFinishButtonClick" /><asp:Button ID="CancelButton" runat="server" Text="Cancel" CausesValidation="false" OnClick="OnCancelButtonClick" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
