<%@ Page Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.Publishing.DesignerOptions.DashboardDesignerOptionsWizard, SelleZo.Sequence.Analytics.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server" />
<asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
</form>
</body>
</html>
