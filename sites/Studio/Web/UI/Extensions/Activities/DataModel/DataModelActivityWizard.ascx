<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Activities.DataModel.DataModelActivityWizard, SelleZo.Sequence.Extensions.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="ActivityDetails" Src="~/Web/UI/Activities/ActivityDetails.ascx" %>
<%@ Register TagPrefix="uc" TagName="DataSourcesList" Src="~/Web/UI/Extensions/DataModel/DataSourcesList.ascx" %>
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="ActivityDetailsPage" runat="server"><ContentTemplate><uc:ActivityDetails ID="ActivityDetails" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="DataModelSettingsPage" runat="server"><ContentTemplate><uc:DataSourcesList ID="DataSourcesListControl" runat="server" OnLoad="OnDataSourcesListControlLoad" /><sd:WizardButton ID="ManageImportsButton" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
