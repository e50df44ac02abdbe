<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.SourceControl.CheckInWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="SourceControlPage" runat="server"><ContentTemplate><table><tr><td id="ActsCheckBoxTd" runat="server"></td></tr></table><table><tr><td id="FutureInstancesOnlyCheckBoxTd" runat="server"></td></tr></table><input type="text" id="LabelTextBox" runat="server" /><textarea id="ADescriptionTextBox" runat="server"></textarea><input type="checkbox" id="ActsCheckBox" runat="server" /><input type="checkbox" id="FutureInstancesOnlyCheckBox" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<sd:ValidationSummary ID="PageValidationSummary" runat="server" />
</form>
</body>
</html>
