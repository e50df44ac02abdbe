<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Extensions.DataModel.ServiceDataSourceEditorWizard, SelleZo.Sequence.Extensions.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="MethodBindingEditor" Src="~/Web/UI/Dynamic/MethodBindingEditor.ascx" %>
<%@ Register TagPrefix="uc" TagName="ServiceDataSourceEditor" Src="~/Web/UI/Extensions/DataModel/ServiceDataSourceEditor.ascx" %>
<%@ Register TagPrefix="uc" TagName="ServiceTypeSelector" Src="~/Web/UI/Extensions/DataModel/ServiceTypeSelector.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="SelectFactoryPage" runat="server"><ContentTemplate><uc:ServiceTypeSelector ID="TypeSelector" runat="server" /><sd:WizardButton ID="Next" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="BindingsPage" runat="server"><ContentTemplate><uc:MethodBindingEditor ID="MethodBinding" runat="server" /><asp:Button ID="QueryParametersButton" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="ServiceDataSourceEditorPage" runat="server"><ContentTemplate><uc:ServiceDataSourceEditor ID="ServiceDataSourceEditor" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<asp:UpdateProgress ID="UpdateProgress1" runat="server" />
</form>
</body>
</html>
