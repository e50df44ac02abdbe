<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Deployment.MappingTargetSelector, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage runat="server"><ContentTemplate><rad:RadComboBox ID="cmbMemberType" runat="server" /><rad:RadListBox ID="DestinationRadListBox" runat="server" /><rad:RadListBox ID="SourceRadListBox" runat="server" /><asp:TextBox ID="SearchTextBox" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
