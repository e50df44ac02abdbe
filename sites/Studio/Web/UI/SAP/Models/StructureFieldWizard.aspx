<%@ Page Language="C#" Inherits="SelleZo.Sequence.SAPConnector.Design.Web.UI.SAP.Models.StructureFieldWizard, SelleZo.Sequence.SAPConnector.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="FunctionPage" runat="server"><ContentTemplate><asp:GridView ID="FieldsGridView" runat="server" DataSourceID="FieldsDs" AutoGenerateColumns="false"><Columns><asp:TemplateField><ItemTemplate><asp:CheckBox ID="SkipCheckBox" runat="server" /><asp:Literal ID="NameLiteral" runat="server" /><asp:TextBox ID="PropertyTextBox" runat="server" /></ItemTemplate></asp:TemplateField></Columns></asp:GridView><asp:ObjectDataSource ID="FieldsDs" runat="server" /><asp:Button ID="Cancel" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
