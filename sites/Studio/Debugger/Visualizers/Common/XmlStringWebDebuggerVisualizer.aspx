<%@ Page Language="C#" Inherits="SelleZo.Sequence.DebuggerVisualizers.Web.UI.Common.XmlStringWebDebuggerVisualizer, SelleZo.Sequence.DebuggerVisualizers.Web" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="dv" Namespace="SelleZo.Sequence.DebuggerVisualizers.Web.UI.Controls" Assembly="SelleZo.Sequence.DebuggerVisualizers.Web" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="XmlOutputPage" runat="server"><ContentTemplate><dv:XmlControlWrapper ID="XmlStringControl" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
