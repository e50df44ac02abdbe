<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Administration.CreateChildCategory, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="CategoryNameWizardPage" runat="server"><ContentTemplate><asp:TextBox ID="NewCategoryNameTextBox" runat="server" /><asp:Button ID="btnCreateChildCategory" runat="server" OnClick="OnCreateChildCategoryClick" /><asp:Button ID="btnCancel" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
