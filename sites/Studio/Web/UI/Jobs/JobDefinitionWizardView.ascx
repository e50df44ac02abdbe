<%@ Control Language="C#" Inherits="SelleZo.Sequence.Jobs.Design.Web.UI.JobDefinitionWizardView, SelleZo.Sequence.Jobs.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="JobDefinitionEditorPage" runat="server"><ContentTemplate><%-- JobDefinitionEditor: System.Web.UI.Control not placed --%></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
