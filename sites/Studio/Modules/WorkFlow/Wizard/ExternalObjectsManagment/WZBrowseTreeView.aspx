<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.ExternalObjectsManagment.WZBrowseTreeView, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="FilesTreeViewPage" runat="server"><ContentTemplate><asp:TreeView ID="treeView" runat="server" OnTreeNodePopulate="treeView_TreeNodePopulate"><Nodes><asp:TreeNode Text="Shared Resources" /></Nodes></asp:TreeView></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
