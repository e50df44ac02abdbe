<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.WorkflowInstanceVariablesPreview, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="WizardTemplatedPage" runat="server"><ContentTemplate>
<rad:RadGrid ID="gridVariables" runat="server" AutoGenerateColumns="false" AllowPaging="true" AllowCustomPaging="true" OnNeedDataSource="gridVariables_NeedDataSource" OnItemDataBound="gridVariables_ItemDataBound" OnPageIndexChanged="gridVariables_PageIndexChanged"><MasterTableView><Columns><rad:GridTemplateColumn UniqueName="NameColumn" HeaderText="Name"><ItemTemplate><asp:Label ID="lblName" runat="server" /></ItemTemplate></rad:GridTemplateColumn><rad:GridTemplateColumn UniqueName="ValueColumn" HeaderText="Value"><ItemTemplate><asp:Label ID="lblValue" runat="server" /></ItemTemplate></rad:GridTemplateColumn></Columns></MasterTableView></rad:RadGrid></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
