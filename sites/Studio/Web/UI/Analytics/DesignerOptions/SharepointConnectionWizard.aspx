<%@ Page Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.DesignerOptions.SharepointConnectionWizard, SelleZo.Sequence.Analytics.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="SharepointConnectionEditor" Src="~/Web/UI/Analytics/DesignerOptions/SharepointConnectionEditor.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="SharepointConnectionWizardForm" runat="server">
<sd:WizardTemplatedPage ID="SharepointConnectionEditorPage" runat="server"><ContentTemplate><uc:SharepointConnectionEditor ID="ConnectionEditor" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
