<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.MappingFieldsDashoboardWizard, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="WizardTemplatedPage1" runat="server"><ContentTemplate><asp:GridView ID="mappingGrid" runat="server"><PagerTemplate><asp:Label ID="lblPages" runat="server" /><asp:Label ID="lblCurrent" runat="server" /><asp:LinkButton ID="btnFirst" runat="server" /><asp:LinkButton ID="btnPrev" runat="server" /><asp:LinkButton ID="btnNext" runat="server" /><asp:LinkButton ID="btnLast" runat="server" /></PagerTemplate><Columns><asp:TemplateField><ItemTemplate><asp:Label ID="lblField" runat="server" /><asp:TextBox ID="txtTitle" runat="server" /><asp:CheckBox ID="chkEnabled" runat="server" /><asp:RequiredFieldValidator ID="RequiredTitleFieldValidator" runat="server" ControlToValidate="txtTitle" /></ItemTemplate></asp:TemplateField></Columns></asp:GridView><asp:Button ID="UpdateButton" runat="server" OnClick="UpdateButtonClick" /><asp:Button ID="CancelButton" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
