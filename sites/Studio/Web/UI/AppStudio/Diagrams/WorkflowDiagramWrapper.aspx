<%@ Page Language="C#" Inherits="SelleZo.Sequence.AppStudio.Diagrams.WorkflowDiagramWrapper, SelleZo.Sequence.AppStudio" %>
<%@ Register TagPrefix="dg" Namespace="SelleZo.Sequence.Diagrams.Web.UI" Assembly="SelleZo.Sequence.Diagrams" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="PageScriptManager" runat="server" />
<dg:WorkflowDiagramControl ID="WorkflowDiagram" runat="server" />
</form>
</body>
</html>
