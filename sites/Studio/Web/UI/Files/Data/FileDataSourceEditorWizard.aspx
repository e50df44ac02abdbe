<%@ Page Language="C#" Inherits="SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data.FileDataSourceEditorWizard, SelleZo.Sequence.Files.Data.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="ft" Namespace="SelleZo.Sequence.Files.Transfer.Design.Web.UI" Assembly="SelleZo.Sequence.Files.Data.Design" %>
<%@ Register TagPrefix="uc" TagName="FileDataSourceQueryProperties" Src="~/Web/UI/Files/Data/FileDataSourceQueryProperties.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="FileDataSourceList" runat="server"><ContentTemplate><ft:FileTransferConnectionsList ID="FileConnectionsList" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="FileQueryProperties" runat="server"><ContentTemplate><uc:FileDataSourceQueryProperties ID="QueryProperties" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="FileDataSourceProperties" runat="server" />
<sd:WizardTemplatedPage ID="FileFieldsDefinition" runat="server" />
</sd:WizardForm>
<asp:Button ID="preventDefaultFocus" runat="server" />
<sd:ValidationSummary ID="PageValidationSummary" runat="server" />
<asp:UpdateProgress ID="UpdateProgress1" runat="server" />
</form>
</body>
</html>
