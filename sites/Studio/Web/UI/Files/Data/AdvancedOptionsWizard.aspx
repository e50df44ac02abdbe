<%@ Page Language="C#" Inherits="SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data.AdvancedOptionsWizard, SelleZo.Sequence.Files.Data.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="AdvancedOptionsPage" runat="server"><ContentTemplate><asp:PlaceHolder ID="AdvancedOptionsPlaceHolder" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
