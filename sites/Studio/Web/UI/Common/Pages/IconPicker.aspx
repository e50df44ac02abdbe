<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Common.Pages.IconPicker, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="IconSelector" Src="~/Web/UI/Common/UserControls/IconSelector.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="IconPickerPage" runat="server"><ContentTemplate><uc:IconSelector ID="IconSelector" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
