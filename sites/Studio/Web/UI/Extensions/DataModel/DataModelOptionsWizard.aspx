<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Extensions.DataModel.DataModelOptionsWizard, SelleZo.Sequence.Extensions.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="CachingQueriesEditor" Src="~/Web/UI/Extensions/DataModel/CachingQueriesEditor.ascx" %>
<%@ Register TagPrefix="uc" TagName="ImportsListEditor" Src="~/Web/UI/Extensions/DataModel/ImportsListEditor.ascx" %>
<%@ Register TagPrefix="uc" TagName="ODataServicesEditor" Src="~/Web/UI/Extensions/DataModel/ODataServicesEditor.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="DataSourcesListPage" runat="server"><ContentTemplate><sd:TabStrip ID="Tabs" runat="server"><sd:TabStripItem runat="server" /><sd:TabStripItem runat="server" /><sd:TabStripItem runat="server" /></sd:TabStrip><asp:MultiView ID="DataModelOptionsView" runat="server"><asp:View runat="server"><uc:ImportsListEditor ID="ImportsListEditorControl" runat="server" /></asp:View><asp:View runat="server"><uc:ODataServicesEditor ID="ODataServicesEditorControl" runat="server" /></asp:View><asp:View runat="server"><uc:CachingQueriesEditor ID="CachingQueriesEditorControl" runat="server" /></asp:View></asp:MultiView></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<asp:UpdateProgress ID="UpdateProgress1" runat="server" />
</form>
</body>
</html>
