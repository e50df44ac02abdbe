<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Deployment.CreateSolutionPackage, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="ActionStatus" Src="~/Web/UI/Deployment/ActionStatus.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="wizardTemplatedPage" runat="server"><ContentTemplate><asp:TextBox ID="txtName" runat="server" /><asp:TextBox ID="txtComments" runat="server" /><sd:WizardButton ID="btnExport" runat="server" /><sd:WizardButton ID="WizardButtonCancel" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage runat="server"><ContentTemplate><uc:ActionStatus ID="actionStatus" runat="server" /><asp:Button ID="btnBack" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<asp:UpdatePanel ID="propertiesPanel" runat="server" />
<sd:ValidationSummary ID="PageValidationSummary" runat="server" />
</form>
</body>
</html>
