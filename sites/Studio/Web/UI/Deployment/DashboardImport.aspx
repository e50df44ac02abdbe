<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Deployment.DashboardImport, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="ActionStatus" Src="~/Web/UI/Deployment/ActionStatus.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="WizardPage1" runat="server"><ContentTemplate>
<asp:TextBox ID="txtFilePath" runat="server" /><asp:CheckBox ID="chkOverwrite" runat="server" /><sd:WizardButton ID="btnImportHidden" runat="server" /><sd:WizardButton ID="btnImport" runat="server" Text="Import" OnClick="btnImport_Click" /><sd:WizardButton ID="btnCancel" runat="server" ButtonType="Cancel" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="WizardPage2" runat="server"><ContentTemplate>
<uc:ActionStatus ID="actionStatus" runat="server" /><asp:Button ID="btnBack" runat="server" Text="Back" OnClick="btnBack_Click" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<asp:UpdatePanel ID="updatePanel" runat="server" />
</form>
</body>
</html>
