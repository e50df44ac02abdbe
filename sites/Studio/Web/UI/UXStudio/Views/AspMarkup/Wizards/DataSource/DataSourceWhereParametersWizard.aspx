<%@ Page Language="C#" Inherits="SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource.DataSourceWhereParametersWizard, SelleZo.Sequence.UXStudio" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="EntityDataSourceStatementEditor" Src="~/Web/UI/UXStudio/Views/AspMarkup/Wizards/DataSource/EntityDataSourceStatementEditor.ascx" %>
<%@ Register TagPrefix="uc" TagName="ParametersList" Src="~/Web/UI/UXStudio/Views/AspMarkup/Wizards/DataSource/ParametersList.ascx" %>
<%@ Register TagPrefix="uc" TagName="WhereEditor" Src="~/Web/UI/UXStudio/Views/AspMarkup/Wizards/DataSource/WhereEditor.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager" runat="server" />
<sd:WizardForm ID="DataSourceWizardForm" runat="server" OnOkButtonClick="OnOkButtonClick" OnCancelButtonClick="OnCancelButtonClick">
<sd:WizardTemplatedPage ID="DataSourceWizardTemplatePage" runat="server"><ContentTemplate><asp:MultiView ID="WhereMultiView" runat="server" ActiveViewIndex="0"><asp:View runat="server"><uc:WhereEditor ID="WhereEditor" runat="server" /></asp:View><asp:View runat="server"><uc:EntityDataSourceStatementEditor ID="OrderByStatementEditor" runat="server" /></asp:View><asp:View runat="server"><uc:ParametersList ID="ParametersList" runat="server" /></asp:View></asp:MultiView><asp:LinkButton ID="AdvancedModeLinkButton" runat="server" Text="Advanced mode" OnClick="OnAdvancedModeLinkButtonClick" /></ContentTemplate><FooterTemplate><sd:WizardButton ID="Ok" ButtonType="Ok" runat="server" /><sd:WizardButton ID="Cancel" ButtonType="Cancel" runat="server" /></FooterTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
