<%@ Page Language="C#" Inherits="SelleZo.Sequence.SAPConnector.Design.Web.UI.SAP.SAPConnectionStringWizard, SelleZo.Sequence.SAPConnector.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="SAPConnectionStringEditor" Src="~/Web/UI/SAP/SAPConnectionStringEditor.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="ConnectionStringPage" runat="server"><ContentTemplate><asp:TextBox ID="NameTextBox" runat="server" /><asp:CustomValidator ID="NameValidator" runat="server" ControlToValidate="NameTextBox" OnServerValidate="OnNameServerValidate" /><uc:SAPConnectionStringEditor ID="Editor" runat="server" /><asp:Button ID="TestConnectionButton" runat="server" Text="Test Connection" OnClick="OnTestConnectionClick" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
