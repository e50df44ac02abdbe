<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Extensions.Activities.Oca.OneClickCommandWizard, SelleZo.Sequence.Extensions.Design" MasterPageFile="~/Web/UI/Masters/Wizard.master" %>
<%@ Register TagPrefix="uc" TagName="OneClickCommandDetails" Src="~/Web/UI/Extensions/Activities/Oca/OneClickCommandDetails.ascx" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<asp:Content ContentPlaceHolderID="wh" runat="server">
<sd:WizardForm ID="wizardForm" runat="server">
<sd:WizardTemplatedPage ID="oneClickCommandWizard" runat="server"><ContentTemplate><uc:OneClickCommandDetails ID="oneClickCommandDetails" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<sd:ValidationSummary ID="finishSummary" runat="server" />
<sd:ValidationSummary ID="addSummary" runat="server" />
</asp:Content>
