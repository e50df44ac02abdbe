<%@ Page Language="C#" Inherits="SelleZo.Sequence.DebuggerVisualizers.Web.UI.Common.TabularDataDebuggerVisualizer, SelleZo.Sequence.DebuggerVisualizers.Web" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="XmlOutputPage" runat="server"><ContentTemplate><rad:RadGrid ID="Grid" runat="server" OnNeedDataSource="OnGridNeedDataSource" OnColumnCreated="OnGridColumnCreated" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<asp:UpdateProgress ID="UpdateProgress1" runat="server" />
</form>
</body>
</html>
