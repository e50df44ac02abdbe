<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Security.AccessControlRoles, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<html id="HtmlTag" runat="server">
<head runat="server"></head>
<body id="body" runat="server">
<form id="form1" runat="server">
<sd:WizardForm ID="ExportWizardForm" runat="server">
<sd:WizardTemplatedPage ID="ExportWizardPage" runat="server"><ContentTemplate><asp:RadioButtonList ID="ExportOptions" runat="server" /><asp:Button ID="Export" runat="server" OnClick="OnExportButtonClick" /><asp:Button ID="Cancel" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<rad:RadGrid ID="RolesTableGridView" runat="server" OnItemDataBound="OnLookUpTableGridViewItemDataBound" OnItemCommand="OnLookUpTableGridViewItemCommand" OnDeleteCommand="OnLookUpTableGridViewDeleteCommand"><MasterTableView DataKeyNames="UniqueId"><Columns>
<rad:GridTemplateColumn UniqueName="Edit"><ItemTemplate><asp:ImageButton ID="EditButton" runat="server" /></ItemTemplate></rad:GridTemplateColumn>
<rad:GridBoundColumn UniqueName="Name" DataField="Name" />
<rad:GridBoundColumn UniqueName="Allowed" DataField="Allowed" />
<rad:GridBoundColumn UniqueName="Denied" DataField="Denied" />
<rad:GridTemplateColumn UniqueName="Duplicate"><ItemTemplate><asp:ImageButton ID="DuplicateButton" runat="server" CommandName="Duplicate" /></ItemTemplate></rad:GridTemplateColumn>
<rad:GridTemplateColumn UniqueName="Delete"><ItemTemplate><asp:ImageButton ID="DeleteButton" runat="server" CommandName="Delete" /></ItemTemplate></rad:GridTemplateColumn>
</Columns></MasterTableView></rad:RadGrid>
<rad:RadScriptManager ID="RadScriptManager" runat="server" />
<div id="mainContainer" runat="server"></div>
<rad:RadWindow ID="ExportRadWindow" runat="server" />
<div id="gridTitle" runat="server"></div>
<asp:Label ID="tableNameLabel" runat="server" />
<asp:Image ID="ExportImage" runat="server" />
<sf:Button ID="addButton" runat="server" />
</form>
</body>
</html>
