<%@ Page Language="C#" Inherits="SelleZo.Sequence.AppStudio.DesignerOption.WorkflowDesignerOptionsWizard, SelleZo.Sequence.AppStudio" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="WorkflowDesignerSettings" Src="~/Web/UI/AppStudio/DesignerOption/WorkflowDesignerSettings.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="DesignerSettingsUpdatePanelWizard" runat="server">
<sd:WizardTemplatedPage ID="CustomSettingsPage" runat="server"><ContentTemplate><uc:WorkflowDesignerSettings ID="WorkflowSettings" runat="server" /><asp:DropDownList ID="SelectDesignerSettingsDropDownList" runat="server" AutoPostBack="true"><asp:ListItem Text="Basic" Value="0" /><asp:ListItem Text="Advanced" Value="1" /><asp:ListItem Text="Custom" Value="2" /></asp:DropDownList></ContentTemplate><FooterTemplate><sd:WizardButton ID="FinishButton" ButtonType="Finish" runat="server" OnClick="FinishButton_Click" /></FooterTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
