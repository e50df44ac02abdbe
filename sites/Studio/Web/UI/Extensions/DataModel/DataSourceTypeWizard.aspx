<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Extensions.DataModel.DataSourceTypeWizard, SelleZo.Sequence.Extensions.Design" %>
<%@ Register TagPrefix="uc" TagName="DataSourceType" Src="~/Web/UI/Extensions/DataModel/DataSourceType.ascx" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="DataSourceTypePage" runat="server"><ContentTemplate><uc:DataSourceType ID="DataSourceTypeControl" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
