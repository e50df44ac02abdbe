<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.SourceControl.ListVersions, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="ListVersionsPage" runat="server"><ContentTemplate><asp:Button ID="btnRestore" runat="server" /><sd:GridView ID="gvVersions" runat="server" AutoGenerateColumns="false" OnRowDataBound="gvVersions_RowDataBound"><Columns><asp:TemplateField HeaderText="Version" /><asp:TemplateField HeaderText="Checked In" /><asp:TemplateField HeaderText="User" /><asp:TemplateField HeaderText="Label"><ItemTemplate><asp:Label ID="lblLabelName" runat="server" /><asp:Button ID="btnViewDescription" runat="server" /></ItemTemplate></asp:TemplateField></Columns></sd:GridView></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<asp:Button ID="btnCancel" runat="server" />
</form>
</body>
</html>
