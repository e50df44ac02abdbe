<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Forms.FormFieldDataSourceWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="FormFieldDataSource" Src="~/Web/UI/Forms/FormFieldDataSource.ascx" %>
<%@ Register TagPrefix="uc" TagName="FormFieldDataSourceList" Src="~/Web/UI/Forms/FormFieldDataSourceList.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="FormFieldDataSourceListPage" runat="server"><ContentTemplate><uc:FormFieldDataSourceList ID="FormFieldDataSourceListControl" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="FormFieldDataSourcePage" runat="server"><ContentTemplate><uc:FormFieldDataSource ID="FormFieldDataSourceControl" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="FormFieldNewDataSourcePage" runat="server"><ContentTemplate><uc:FormFieldDataSource ID="FormFieldNewDataSourceControl" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
