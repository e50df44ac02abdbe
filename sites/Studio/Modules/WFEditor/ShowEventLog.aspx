<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WFEditor.ShowEventLog, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="EventViewerPage" runat="server"><ContentTemplate><asp:DataGrid ID="dgEventLog" runat="server"><Columns><asp:TemplateColumn><ItemTemplate><asp:Label ID="lblDsc" runat="server" /></ItemTemplate></asp:TemplateColumn></Columns></asp:DataGrid></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<asp:Label ID="lblDescription" runat="server" />
</form>
</body>
</html>
