<%@ Page Language="C#" Inherits="SelleZo.Sequence.DebuggerVisualizers.Web.UI.Common.TextWebDebuggerVisualizer, SelleZo.Sequence.DebuggerVisualizers.Web" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="XmlOutputPage" runat="server"><ContentTemplate><asp:Literal ID="TextLiteral" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
