<%@ Control Language="C#" Inherits="SelleZo.Sequence.Net.Email.Design.Web.UI.Activities.EmailActivityWizard, SelleZo.Sequence.Net.Email.Design" %>
<%@ Register TagPrefix="em" Namespace="SelleZo.Sequence.Net.Email.Design.Web.UI" Assembly="SelleZo.Sequence.Net.Email.Design" %>
<%@ Register TagPrefix="uc" TagName="SmtpConnectionsList" Src="~/Web/UI/Net/Email/SmtpConnectionsList.ascx" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="ActivityDetailsPage" runat="server" />
<sd:WizardTemplatedPage ID="SmtpConnectionPage" runat="server"><ContentTemplate><uc:SmtpConnectionsList ID="SmtpConnectionsList" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage ID="EmailEditorPage" runat="server"><ContentTemplate><em:EmailEditor ID="EmailEditor" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
