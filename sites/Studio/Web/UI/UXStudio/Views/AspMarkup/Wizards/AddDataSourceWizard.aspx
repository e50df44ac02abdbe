<%@ Page Language="C#" Inherits="SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.AddDataSourceWizard, SelleZo.Sequence.UXStudio" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="EntityQueryList" Src="~/Web/UI/Extensions/DataModel/EntityQueryList.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="WizardTemplatedPage" runat="server"><ContentTemplate><uc:EntityQueryList ID="QueryList" runat="server" /><asp:TextBox ID="DataSourceIdTextBox" runat="server" /><asp:Button ID="btnEditQuery" runat="server" Text="Edit query" OnClick="btnEditQuery_Click" /><sd:WizardButton ID="OkButton" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<sd:ValidationSummary ID="PageValidationSummary" runat="server" />
</form>
</body>
</html>
