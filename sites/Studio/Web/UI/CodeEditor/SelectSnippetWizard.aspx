<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.CodeEditor.SelectSnippetWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="SelectSnippet" Src="~/Web/UI/CodeEditor/SelectSnippet.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server" OnOkButtonClick="OnWizardFormOkButtonClick">
<sd:WizardTemplatedPage ID="CustomSettingsPage" runat="server"><ContentTemplate><asp:Button ID="Ok" runat="server" Text="OK" /><asp:Button ID="Cancel" runat="server" Text="Cancel" CausesValidation="false" /><uc:SelectSnippet ID="SelectSnippet" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
