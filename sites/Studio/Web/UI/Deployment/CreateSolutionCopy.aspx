<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Deployment.CreateSolutionCopy, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="ActionStatus" Src="~/Web/UI/Deployment/ActionStatus.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="solutionDuplicationWizard" runat="server"><ContentTemplate><sd:WizardButton ID="btnDuplicate" runat="server" /><sd:WizardButton ID="btnCancel" runat="server" /><asp:TextBox ID="txtNewSolutionName" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="actionMessageWizard" runat="server"><ContentTemplate><uc:ActionStatus ID="actionStatus" runat="server" /><asp:Button ID="btnBack" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<asp:UpdatePanel ID="propertiesPanel" runat="server" />
</form>
</body>
</html>
