<%@ Page Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.Publishing.DashboardPublishSSRS, SelleZo.Sequence.Analytics.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="WorkflowValidationPage" runat="server"><FooterTemplate><sd:WizardButton ID="StartPublishButton" runat="server" ButtonType="Next" Text="Publish" OnClick="OnStartPublishButtonClick" /></FooterTemplate></sd:WizardTemplatedPage>
<sd:WizardTemplatedPage runat="server"><ContentTemplate><asp:Label ID="lblMessage" runat="server" /><asp:Image ID="imgStatus" runat="server" /><asp:Label ID="lblErrorDetails" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<asp:CustomValidator ID="PublishContextValidator" runat="server" ErrorMessage="Set the default Reporting Services connection in the designer options." OnServerValidate="OnPublishContextValidatorServerValidate" />
</form>
</body>
</html>
