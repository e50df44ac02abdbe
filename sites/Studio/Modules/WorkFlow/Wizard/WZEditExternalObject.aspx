<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.WZEditExternalObject, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="ExternalObjectPage" runat="server"><ContentTemplate><asp:Button ID="btnDelete" runat="server" OnClick="btnDelete_Click" /><asp:Button ID="btnUpdate" runat="server" OnClick="btnUpdate_Click" /><asp:Button ID="btnClose" runat="server" Text="Close" CausesValidation="false" OnClick="btnClose_Click" /><asp:DropDownList ID="cmbObjectType" runat="server" /><asp:Button ID="btnBrowse" runat="server" /><asp:TextBox ID="txtName" runat="server" /><asp:HiddenField ID="txtPath" runat="server" /><asp:TextBox ID="txtDescription" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
