<%@ Page Language="C#" Inherits="SelleZo.Sequence.Net.Email.Design.Web.UI.EmailHeadersWizard, SelleZo.Sequence.Net.Email.Design" MasterPageFile="~/Web/UI/Masters/Wizard.master" %>
<%@ Register TagPrefix="uc" TagName="MessageHeaders" Src="~/Web/UI/Common/UserControls/MessageHeaders.ascx" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<asp:Content ContentPlaceHolderID="wh" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="headerWizard" runat="server"><ContentTemplate><uc:MessageHeaders ID="messageHeaders" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</asp:Content>
