<%@ Page Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.Deployment.DashboardImportFrame, SelleZo.Sequence.Analytics.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:ValidationSummary ID="validationSummary" runat="server" />
<asp:FileUpload ID="fileDashboardPackage" runat="server" />
<input type="hidden" id="hFilePath" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="fileDashboardPackage" />
<asp:CustomValidator ID="cvalAttachment" runat="server" ControlToValidate="fileDashboardPackage" OnServerValidate="cvalAttachment_ServerValidate" />
<asp:Button ID="btnUpload" runat="server" Text="Upload" OnClick="btnUpload_Click" />
</form>
</body>
</html>
