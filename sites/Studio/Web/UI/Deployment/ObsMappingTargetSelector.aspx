<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Deployment.ObsMappingTargetSelector, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="ObsMappingGroupPicker" Src="~/Web/UI/Deployment/ObsMappingGroupPicker.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage runat="server"><ContentTemplate><uc:ObsMappingGroupPicker ID="groupPicker" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
