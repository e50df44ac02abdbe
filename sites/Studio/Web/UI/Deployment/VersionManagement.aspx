<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Deployment.VersionManagement, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="VersionManagementControl" Src="~/Web/UI/Deployment/VersionManagementControl.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="WizardPage1" runat="server"><ContentTemplate>
<uc:VersionManagementControl ID="versionManagementControl" runat="server" OnItemDataBound="versionManagementControl_ItemDataBound" OnItemCommand="versionManagementControl_ItemCommand" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
