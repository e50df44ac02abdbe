<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Security.Tables.CredentialsManagement, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<html id="HtmlTag" runat="server">
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="ExportWizardForm" runat="server">
<sd:WizardTemplatedPage ID="ExportWizardPage" runat="server"><ContentTemplate><asp:RadioButtonList ID="ExportOptions" runat="server" /><asp:Button ID="Export" runat="server" Text="Export" OnClick="OnExportButtonClick" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<rad:RadGrid ID="CredentialsDefinitionRadGrid" runat="server" AllowSorting="true" OnNeedDataSource="CredentialsDefinitionRadGridNeedDataSource" OnItemDataBound="OnCredentialsDefinitionRadGridItemDataBound" OnDeleteCommand="OnCredentialsDefinitionRadGridDeleteCommand"><MasterTableView DataKeyNames="Id"><Columns>
<rad:GridTemplateColumn UniqueName="Edit"><ItemTemplate><asp:HyperLink ID="EditLink" runat="server" /></ItemTemplate></rad:GridTemplateColumn>
<rad:GridBoundColumn UniqueName="Name" DataField="Name" />
<rad:GridBoundColumn UniqueName="CredentialType" DataField="CredentialType" />
<rad:GridTemplateColumn UniqueName="Delete"><ItemTemplate><asp:ImageButton ID="DeleteButton" runat="server" CommandName="Delete" /></ItemTemplate></rad:GridTemplateColumn>
</Columns></MasterTableView></rad:RadGrid>
<rad:RadScriptManager ID="RadScriptManager" runat="server" />
<rad:RadWindow ID="ExportRadWindow" runat="server" />
<asp:UpdatePanel ID="CredentialsDefinitionUpdatePanel" runat="server" />
<div id="gridTitle" runat="server"></div>
<asp:Label ID="CredentialsTitleLabel" runat="server" />
<asp:Image ID="ExportImage" runat="server" />
<sf:Button ID="AddButton" runat="server" />
<rad:RadContextMenu ID="TypeContextMenu" runat="server" />
</form>
</body>
</html>
