<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Extensions.DataModel.SelectDataSourceEntityQueryWizard, SelleZo.Sequence.Extensions.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="EntityQueryList" Src="~/Web/UI/Extensions/DataModel/EntityQueryList.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="DataSourceTypePage" runat="server"><ContentTemplate><uc:EntityQueryList ID="EntityQueryList" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
