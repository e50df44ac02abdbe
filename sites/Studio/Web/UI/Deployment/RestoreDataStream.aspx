<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Deployment.RestoreDataStream, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="ActionStatus" Src="~/Web/UI/Deployment/ActionStatus.ascx" %>
<%@ Register TagPrefix="uc" TagName="DataStreamObjectsTreeCtrl" Src="~/Web/UI/Deployment/DataStreamObjectsTreeCtrl.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage runat="server"><ContentTemplate><rad:RadAsyncUpload ID="rauPackageUpload" runat="server" /><asp:CustomValidator ID="cvalAttachment" runat="server" /><asp:Label ID="lblMessage" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage runat="server"><ContentTemplate><uc:DataStreamObjectsTreeCtrl ID="importElementsTree" runat="server" /><sd:WizardButton ID="btnValidate" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage runat="server"><ContentTemplate><sd:WizardButton ID="WizardButtonImport" runat="server" /><sd:WizardButton ID="btnBack" runat="server" /><sd:WizardButton ID="btnCancel" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage runat="server"><ContentTemplate><uc:ActionStatus ID="actionStatus" runat="server" /><asp:Button ID="btnOpenDashboardSuite" runat="server" /><sd:WizardButton ID="btnBack" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<asp:UpdatePanel ID="propertiesPanel" runat="server" />
</form>
</body>
</html>
