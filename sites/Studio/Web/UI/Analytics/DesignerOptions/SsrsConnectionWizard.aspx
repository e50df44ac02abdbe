<%@ Page Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.DesignerOptions.SsrsConnectionWizard, SelleZo.Sequence.Analytics.Design" %>
<%@ Register TagPrefix="uc" TagName="SsrsConnectionEditor" Src="~/Web/UI/Analytics/DesignerOptions/SsrsConnectionEditor.ascx" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="SsrsConnectionWizardForm" runat="server">
<sd:WizardTemplatedPage ID="SsrsConnectionEditorPage" runat="server"><ContentTemplate><uc:SsrsConnectionEditor ID="ConnectionEditor" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
