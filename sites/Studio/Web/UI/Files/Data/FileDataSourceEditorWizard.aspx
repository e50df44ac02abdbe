<%@ Page Language="C#" Inherits="SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data.FileDataSourceEditorWizard, SelleZo.Sequence.Files.Data.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="ft" Namespace="SelleZo.Sequence.Files.Transfer.Design.Web.UI" Assembly="SelleZo.Sequence.Files.Data.Design" %>
<%@ Register TagPrefix="uc" TagName="FileDataSourceQueryProperties" Src="~/Web/UI/Files/Data/FileDataSourceQueryProperties.ascx" %>
<%@ Register TagPrefix="uc" TagName="FileDataSourcePropertiesEditor" Src="~/Web/UI/Files/Data/FileDataSourcePropertiesEditor.ascx" %>
<%@ Register TagPrefix="uc" TagName="FileDataSourceFieldsEditor" Src="~/Web/UI/Files/Data/FileDataSourceFieldsEditor.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager" runat="server" />
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="FileDataSourceList" runat="server"><ContentTemplate><ft:FileTransferConnectionsList ID="FileConnectionsList" runat="server" /></ContentTemplate><FooterTemplate><sd:WizardButton ID="ListNextButton" runat="server" ButtonType="Next" /><sd:WizardButton ID="ListCancelButton" runat="server" ButtonType="Cancel" /></FooterTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="FileQueryProperties" runat="server"><ContentTemplate><uc:FileDataSourceQueryProperties ID="QueryProperties" runat="server" /></ContentTemplate><FooterTemplate><sd:WizardButton ID="QueryBackButton" runat="server" ButtonType="Back" CausesValidation="false" /><sd:WizardButton ID="QueryNextButton" runat="server" ButtonType="Next" /><sd:WizardButton ID="QueryCancelButton" runat="server" ButtonType="Cancel" /></FooterTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="FileDataSourceProperties" runat="server"><ContentTemplate><uc:FileDataSourcePropertiesEditor ID="PropertiesEditor" runat="server" /></ContentTemplate><FooterTemplate><sd:WizardButton ID="PropertiesBackButton" runat="server" ButtonType="Back" CausesValidation="false" /><sd:WizardButton ID="PropertiesNextButton" runat="server" ButtonType="Next" /><sd:WizardButton ID="PropertiesCancelButton" runat="server" ButtonType="Cancel" /></FooterTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="FileFieldsDefinition" runat="server"><ContentTemplate><uc:FileDataSourceFieldsEditor ID="FieldsEditor" runat="server" /></ContentTemplate><FooterTemplate><sd:WizardButton ID="FieldsBackButton" runat="server" ButtonType="Back" CausesValidation="false" /><sd:WizardButton ID="FieldsFinishButton" runat="server" ButtonType="Finish" /><sd:WizardButton ID="FieldsCancelButton" runat="server" ButtonType="Cancel" /></FooterTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<asp:Button ID="preventDefaultFocus" runat="server" />
<sd:ValidationSummary ID="PageValidationSummary" runat="server" />
<asp:UpdateProgress ID="UpdateProgress1" runat="server"><ProgressTemplate>Loading...</ProgressTemplate></asp:UpdateProgress>
</form>
</body>
</html>
