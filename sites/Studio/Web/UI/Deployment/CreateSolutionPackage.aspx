<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Deployment.CreateSolutionPackage, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="ActionStatus" Src="~/Web/UI/Deployment/ActionStatus.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="wizardTemplatedPage" runat="server" Title="Solution Export - {0}"><ContentTemplate>
<asp:TextBox ID="txtName" runat="server" /><asp:RequiredFieldValidator ID="rfvName" runat="server" ControlToValidate="txtName" ErrorMessage="Enter a version name." /><asp:CustomValidator ID="valVersionName" runat="server" ControlToValidate="txtName" ErrorMessage="The version name holds a character a file name can't hold." OnServerValidate="ValidateVersionName" /><asp:CustomValidator ID="valUniqueName" runat="server" ControlToValidate="txtName" ErrorMessage="A version of the solution has this name." OnServerValidate="valUniqueName_ServerValidate" /><asp:TextBox ID="txtComments" runat="server" TextMode="MultiLine" /><sd:WizardButton ID="btnExport" runat="server" Text="Export" OnClick="btnExport_OnClick" /><sd:WizardButton ID="WizardButtonCancel" runat="server" ButtonType="Cancel" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="WizardPage1" runat="server" Title="Solution Export - {0}"><ContentTemplate>
<uc:ActionStatus ID="actionStatus" runat="server" OnViewLogClick="lbtnDownloadLog_Click" /><asp:Button ID="btnBack" runat="server" Text="Back" CausesValidation="false" OnClick="btnBack_OnClick" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<asp:UpdatePanel ID="propertiesPanel" runat="server" />
<sd:ValidationSummary ID="PageValidationSummary" runat="server" />
</form>
</body>
</html>
