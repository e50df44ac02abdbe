<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Extensions.DataModel.ExternalTableDataSourceWizard, SelleZo.Sequence.Extensions.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="ExternalDataSourcePage" runat="server"><ContentTemplate><asp:Button ID="ContinueButton" runat="server" /><asp:Button ID="ConnectionStringButton" runat="server" /><asp:TextBox ID="ConnectionStringTextBox" runat="server" /><asp:TextBox ID="TableTextBox" runat="server" /><asp:ImageButton ID="TableButton" runat="server" AlternateText="Table" CausesValidation="false" OnClick="OnTableButtonClick" /><asp:CheckBox ID="AutoGenerateCheckBox" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<asp:UpdateProgress ID="UpdateProgress" runat="server" />
</form>
</body>
</html>
