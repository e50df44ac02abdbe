<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Messaging.SqlFunctionDefinitionWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="wizardForm" runat="server">
<sd:WizardTemplatedPage ID="sqlFunctionDefinitionWizard" runat="server"><ContentTemplate><asp:Label ID="functionName" runat="server" /><sd:GridView ID="parametersGrid" AutoGenerateColumns="false" runat="server"><Columns><asp:TemplateField><ItemTemplate><asp:Label ID="lblName" runat="server" /><asp:Label ID="lblType" runat="server" /><asp:TextBox ID="txtValue" runat="server" /><asp:Button ID="btnValueExpression" Text="..." runat="server" /></ItemTemplate></asp:TemplateField></Columns></sd:GridView><asp:Button ID="UpdateButton" Text="Update" OnClick="OnUpdateButtonClick" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
