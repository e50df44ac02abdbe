<%@ Page Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.Publishing.DashboardPublish, SelleZo.Sequence.Analytics.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="ChooseLayout" Src="~/Web/UI/Analytics/Publishing/ChooseLayout.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager runat="server" />
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage runat="server"><ContentTemplate><uc:ChooseLayout ID="chooseLayout" runat="server" /></ContentTemplate><FooterTemplate><asp:Button ID="btnPublish" runat="server" Text="Publish" OnClick="btnPublish_Click" /></FooterTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<asp:UpdatePanel ID="parentUpdatePanel" runat="server" />
<asp:CustomValidator ID="PublishContextValidator" runat="server" ErrorMessage="Set the default SharePoint and Reporting Services connections in the designer options." OnServerValidate="OnPublishContextValidatorServerValidate" />
</form>
</body>
</html>
