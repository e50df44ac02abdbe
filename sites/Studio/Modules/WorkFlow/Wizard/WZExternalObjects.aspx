<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.WZExternalObjects, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage runat="server"><ContentTemplate><asp:GridView ID="dgWZExternalObjectsBellow" runat="server" OnRowDataBound="dgWZExternalObjects_RowDataBound" OnPageIndexChanging="dgWZExternalObjects_PageIndexChanging"><Columns><asp:TemplateField><ItemTemplate><asp:Label ID="lblName" runat="server" /><asp:Label ID="lblPath" runat="server" /><asp:Label ID="lblDescription" runat="server" /><asp:Button ID="EditButton" runat="server" /></ItemTemplate></asp:TemplateField></Columns></asp:GridView><asp:GridView ID="dgWZExternalObjectsTop" runat="server" OnRowDataBound="dgWZExternalObjects_RowDataBound" OnPageIndexChanging="dgWZExternalObjects_PageIndexChanging"><Columns><asp:TemplateField><ItemTemplate><asp:Label ID="lblName" runat="server" /><asp:Label ID="lblPath" runat="server" /><asp:Label ID="lblDescription" runat="server" /><asp:Button ID="EditButton" runat="server" /></ItemTemplate></asp:TemplateField></Columns></asp:GridView></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
