<%@ Control Language="C#" Inherits="SelleZo.Sequence.SAPConnector.Design.Web.UI.SAP.Activities.RfcConsumer.RfcConsumerActivityWizard, SelleZo.Sequence.SAPConnector.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="MethodBindingEditor" Src="~/Web/UI/Dynamic/MethodBindingEditor.ascx" %>
<%@ Register TagPrefix="uc" TagName="SAPConsumersList" Src="~/Web/UI/SAP/SAPConsumersList.ascx" %>
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="ActivityDetailsPage" runat="server" />
<sd:WizardTemplatedPage ID="UseExistingSAPConsumerPage" runat="server"><ContentTemplate><uc:SAPConsumersList ID="ConsumersList" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="MethodBindingPage" runat="server"><ContentTemplate><uc:MethodBindingEditor ID="MethodBinding" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
