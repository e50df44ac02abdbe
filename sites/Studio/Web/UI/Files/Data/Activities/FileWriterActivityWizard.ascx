<%@ Control Language="C#" Inherits="SelleZo.Sequence.Files.Data.Design.Web.UI.Activities.FileWriterActivityWizard, SelleZo.Sequence.Files.Data.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="FileWriterActivityProperties" runat="server" />
</sd:WizardForm>
<asp:UpdateProgress ID="UpdateProgress" runat="server" />
