<%@ Control Language="C#" Inherits="SelleZo.Sequence.Jobs.Design.Web.UI.JobDefinitionWizardView, SelleZo.Sequence.Jobs.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sj" TagName="JobDefinitionEditor" Src="~/Web/UI/Jobs/JobDefinitionEditor.ascx" %>
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="JobDefinitionEditorPage" runat="server"><ContentTemplate><sj:JobDefinitionEditor ID="JobDefinitionEditor" runat="server" /></ContentTemplate><FooterTemplate><sd:WizardButton ID="Finish" ButtonType="Finish" runat="server" /><sd:WizardButton ID="Cancel" ButtonType="Cancel" runat="server" /></FooterTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
