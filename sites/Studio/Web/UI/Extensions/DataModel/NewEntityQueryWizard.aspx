<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Extensions.DataModel.NewEntityQueryWizard, SelleZo.Sequence.Extensions.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="DataSourceTypePage" runat="server"><ContentTemplate><asp:ListView ID="QueryTypeListView" runat="server"><LayoutTemplate><asp:PlaceHolder ID="itemPlaceholder" runat="server" /></LayoutTemplate><ItemTemplate><asp:Label ID="QueryTypeLabel" runat="server" /><asp:Panel ID="QueryTypePanel" runat="server" /><div id="openQueryDialog" runat="server"></div></ItemTemplate></asp:ListView><sd:WizardButton ID="OkButton" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<asp:HiddenField ID="SelectedType" runat="server" />
<asp:HiddenField ID="NewQueryName" runat="server" />
</form>
</body>
</html>
