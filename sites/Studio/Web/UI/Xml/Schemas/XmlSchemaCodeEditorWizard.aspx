<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Xml.Schemas.XmlSchemaCodeEditorWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="SchemaPage" runat="server"><ContentTemplate><asp:TextBox ID="SchemaTextBox" runat="server" /><rad:RadAjaxManager ID="PageAjaxManager" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
