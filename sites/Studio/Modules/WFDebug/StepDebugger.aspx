<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WFDebug.StepDebugger, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="ProcessLabPage" runat="server"><ContentTemplate><asp:Button ID="btnContinue" runat="server" OnClick="btnContinue_Click" /><asp:TextBox ID="txtWorkflowInstanceId" runat="server" /><asp:RadioButton ID="rdConnect" runat="server" /><asp:RadioButton ID="rdLastInstance" runat="server" /><asp:RadioButton ID="rdNew" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
