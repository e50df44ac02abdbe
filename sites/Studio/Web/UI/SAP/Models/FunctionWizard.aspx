<%@ Page Language="C#" Inherits="SelleZo.Sequence.SAPConnector.Design.Web.UI.SAP.Models.FunctionWizard, SelleZo.Sequence.SAPConnector.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="FunctionPage" runat="server"><ContentTemplate><asp:TextBox ID="NameTextBox" runat="server" /><asp:TextBox ID="MethodTextBox" runat="server" /><sd:TabStrip ID="Tabs" runat="server" /><asp:MultiView ID="FuncViews" runat="server" /><asp:GridView ID="ExportsGridView" runat="server" /><asp:GridView ID="ImportsGridView" runat="server" /><asp:GridView ID="ChangingGridView" runat="server" /><asp:GridView ID="TablesGridView" runat="server" /><asp:ObjectDataSource ID="ViewsDs" runat="server" /><asp:Button ID="Cancel" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
