<%@ Page Language="C#" Inherits="SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource.DataSourceOrderByWizard, SelleZo.Sequence.UXStudio" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="EntityDataSourceStatementEditor" Src="~/Web/UI/UXStudio/Views/AspMarkup/Wizards/DataSource/EntityDataSourceStatementEditor.ascx" %>
<%@ Register TagPrefix="uc" TagName="OrderByEditor" Src="~/Web/UI/UXStudio/Views/AspMarkup/Wizards/DataSource/OrderByEditor.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager" runat="server" />
<sd:WizardForm ID="DataSourceWizardForm" runat="server" OnFinishButtonClick="OnWizardFinishClick" OnCancelButtonClick="OnWizardCancelButtonClick">
<sd:WizardTemplatedPage ID="DataSourceWizardTemplatePage" runat="server"><ContentTemplate><asp:MultiView ID="OrderByMultiView" runat="server" ActiveViewIndex="0"><asp:View runat="server"><uc:OrderByEditor ID="OrderByEditor" runat="server" /></asp:View><asp:View runat="server"><uc:EntityDataSourceStatementEditor ID="OrderByStatementEditor" runat="server" /></asp:View></asp:MultiView><asp:LinkButton ID="AdvancedModeLinkButton" runat="server" Text="Advanced mode" OnClick="OnAdvancedModeClick" /></ContentTemplate><FooterTemplate><sd:WizardButton ID="Finish" ButtonType="Finish" runat="server" /><sd:WizardButton ID="Cancel" ButtonType="Cancel" runat="server" /></FooterTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
