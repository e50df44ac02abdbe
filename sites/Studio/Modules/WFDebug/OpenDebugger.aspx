<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WFDebug.OpenDebugger, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="ProcessLabPage" runat="server"><ContentTemplate><asp:TextBox ID="txtWorkflowInstanceId" runat="server" /><asp:Button ID="btnContinue" runat="server" Text="Continue" OnClick="btnContinue_Click" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
