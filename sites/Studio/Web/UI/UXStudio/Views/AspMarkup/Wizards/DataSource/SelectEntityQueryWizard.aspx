<%@ Page Language="C#" Inherits="SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource.SelectEntityQueryWizard, SelleZo.Sequence.UXStudio" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="EntityQueryList" Src="~/Web/UI/Extensions/DataModel/EntityQueryList.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager" runat="server" />
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage runat="server"><ContentTemplate><uc:EntityQueryList ID="QueryList" runat="server" /><sd:WizardButton ID="EditModelButton" runat="server" Text="Edit model" OnClick="EditModelButtonClick" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<sd:ValidationSummary ID="PageValidationSummary" runat="server" />
</form>
</body>
</html>
