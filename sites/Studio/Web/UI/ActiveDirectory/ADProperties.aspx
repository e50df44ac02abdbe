<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.ActiveDirectory.ADProperties, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="ActiveDirectoryPropertiesWizard" runat="server"><ContentTemplate><input type="hidden" id="hdU" runat="server" /><input type="hidden" id="hdP" runat="server" /><rad:RadGrid ID="dgProperties" runat="server" OnItemDataBound="dgProperties_ItemDataBound"><MasterTableView><Columns><rad:GridTemplateColumn UniqueName="Select"><ItemTemplate><asp:CheckBox ID="chkSelect" runat="server" /></ItemTemplate></rad:GridTemplateColumn><rad:GridTemplateColumn UniqueName="PropertyName"><ItemTemplate><asp:Label ID="lblPropertyName" runat="server" /></ItemTemplate></rad:GridTemplateColumn><rad:GridTemplateColumn UniqueName="ADSyntax"><ItemTemplate><asp:Label ID="lblPropertyADSyntax" runat="server" /></ItemTemplate></rad:GridTemplateColumn><rad:GridTemplateColumn UniqueName="SQLType"><ItemTemplate><asp:Label ID="lblPropertySQLType" runat="server" /></ItemTemplate></rad:GridTemplateColumn><rad:GridTemplateColumn UniqueName="MultiValued"><ItemTemplate><asp:CheckBox ID="chkMultiValued" runat="server" Enabled="false" /></ItemTemplate></rad:GridTemplateColumn></Columns></MasterTableView></rad:RadGrid><asp:Button ID="btnLogin" runat="server" Text="Login" OnClick="btnLogin_Click" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
