<%@ Page Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.Deployment.DashboardImport, SelleZo.Sequence.Analytics.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="ActionStatus" Src="~/Web/UI/Deployment/ActionStatus.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager runat="server" />
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage runat="server"><ContentTemplate><rad:RadAsyncUpload ID="rauPackageUpload" runat="server" /><asp:CustomValidator ID="cvalAttachment" runat="server" OnServerValidate="cvalAttachment_ServerValidate" /><sd:WizardButton ID="btnImport" runat="server" Text="Import" OnClick="btnImport_Click" /><sd:WizardButton ID="btnCancel" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage runat="server"><ContentTemplate><uc:ActionStatus ID="actionStatus" runat="server" /><asp:LinkButton ID="lbtnClickHere" runat="server" /><asp:Label ID="lblClickHere" runat="server" /><asp:Button ID="btnBack" runat="server" Text="Back" OnClick="btnBack_Click" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<asp:UpdatePanel ID="updatePanel" runat="server" />
<asp:UpdateProgress ID="UpdateProgress1" runat="server" />
</form>
</body>
</html>
