<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Forms.Activities.FormActivityWizard, SelleZo.Sequence.Extensions.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="ActivityDetails" Src="~/Web/UI/Activities/ActivityDetails.ascx" %>
<%@ Register TagPrefix="uc" TagName="CreationModeSelection" Src="~/Web/UI/Extensions/Forms/Activities/CreationModeSelection.ascx" %>
<%@ Register TagPrefix="uc" TagName="DataSourcesList" Src="~/Web/UI/Extensions/DataModel/DataSourcesList.ascx" %>
<%@ Register TagPrefix="uc" TagName="FormDetails" Src="~/Web/UI/Extensions/Forms/Activities/FormDetails.ascx" %>
<%@ Register TagPrefix="uc" TagName="TableDataSourceEntityEditor" Src="~/Web/UI/Extensions/DataModel/TableDataSourceEntityEditor.ascx" %>
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="ActivityDetailsPage" runat="server"><ContentTemplate><uc:ActivityDetails ID="ActivityDetails" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage runat="server"><ContentTemplate><uc:FormDetails ID="FormDetailsControl" runat="server" /></ContentTemplate><FooterTemplate><sd:WizardButton ID="Next" runat="server" /><asp:UpdatePanel ID="UpdatePanel2" runat="server" /></FooterTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage runat="server"><ContentTemplate><uc:DataSourcesList ID="DataSourcesListControl" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage runat="server"><ContentTemplate><uc:TableDataSourceEntityEditor ID="TableEntityEditorControl" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage runat="server"><ContentTemplate><uc:CreationModeSelection ID="CreationModeSelectionControl" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<asp:UpdateProgress ID="UpdateProgress1" runat="server" />
