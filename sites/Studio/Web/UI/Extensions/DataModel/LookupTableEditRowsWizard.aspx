<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Extensions.DataModel.LookupTableEditRowsWizard, SelleZo.Sequence.Extensions.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="LookupTableEditRows" Src="~/Web/UI/Extensions/DataModel/LookupTableEditRows.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="LookupTableEditRowsPage" runat="server"><ContentTemplate><uc:LookupTableEditRows ID="LookupTableEditRowsControl" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
