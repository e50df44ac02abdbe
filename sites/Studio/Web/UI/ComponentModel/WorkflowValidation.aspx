<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.ComponentModel.WorkflowValidation, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="WorkflowValidationMessageGrid" Src="~/Web/UI/ComponentModel/WorkflowValidationMessageGrid.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="ValidationProgressPage" runat="server" Title="Validation"><ContentTemplate>
<asp:ImageButton ID="StartValidationButton" runat="server" AlternateText="Start Validation" CommandName="Next" OnClick="StartValidationButton_OnClick" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="WorkflowValidationPage" runat="server" Title="Validation Results"><ContentTemplate>
<uc:WorkflowValidationMessageGrid ID="ValidationGrid" runat="server" /><asp:Button ID="Cancel" runat="server" Text="Close" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<asp:UpdatePanel ID="GridPanel" runat="server" />
</form>
</body>
</html>
