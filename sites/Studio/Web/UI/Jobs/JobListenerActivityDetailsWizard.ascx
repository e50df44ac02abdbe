<%@ Control Language="C#" Inherits="SelleZo.Sequence.Jobs.Design.Web.UI.JobListenerActivityDetailsWizard, SelleZo.Sequence.Jobs.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="JobDefinitionEditorPage" runat="server"><ContentTemplate><asp:PlaceHolder ID="JobDefinitionEditorPlaceHolder" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<asp:UpdateProgress ID="UpdateProgress" runat="server" />
