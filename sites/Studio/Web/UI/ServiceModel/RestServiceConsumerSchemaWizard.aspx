<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.ServiceModel.RestServiceConsumerSchemaWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="SchemaPage" runat="server"><ContentTemplate><asp:TextBox ID="SchemaTextBox" TextMode="MultiLine" runat="server" /><asp:CustomValidator ID="SchemaValidator" ControlToValidate="SchemaTextBox" OnServerValidate="OnSchemaValidatorServerValidate" runat="server" /><rad:RadAsyncUpload ID="AsyncSchemaUpload" OnFileUploaded="OnAsyncSchemaUploadFileUploaded" runat="server" /><asp:Button ID="UploadFileButton" Text="Upload" CausesValidation="false" OnClick="OnUploadFileButtonClick" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
