<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Xml.Schemas.XmlSchemaCodeEditorWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="SchemaPage" runat="server"><ContentTemplate><asp:TextBox ID="SchemaTextBox" runat="server" /><%-- PageAjaxManager: RadAjaxManager not placed --%></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
