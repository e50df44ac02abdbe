<%@ Page Language="C#" Inherits="SelleZo.Sequence.SAPConnector.Design.Web.UI.SAP.SAPConnectionStringsWizard, SelleZo.Sequence.SAPConnector.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="ConnectionStringsPage" runat="server"><ContentTemplate><asp:ListBox ID="ConnectionStringsDropDownList" runat="server" /><asp:TextBox ID="ConnectionStringTextBox" runat="server" /><asp:Button ID="AddButton" runat="server" /><asp:Button ID="EditButton" runat="server" /><asp:Button ID="RemoveButton" runat="server" /><asp:HiddenField ID="NewConnectionHiddenField" runat="server" /><asp:Button ID="Ok" runat="server" /><asp:Button ID="Cancel" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
