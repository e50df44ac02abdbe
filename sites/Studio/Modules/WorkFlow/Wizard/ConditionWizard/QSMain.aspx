<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.ConditionWizard.QSMain, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="QuickSearchFieldsWizardUserControl" Src="~/Modules/WorkFlow/Wizard/QuickSearchFieldsWizardUserControl.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="Form1" runat="server">
<sd:HelpLinkButton ID="helpLinkButton" runat="server" />
<uc:QuickSearchFieldsWizardUserControl ID="ExpFields" runat="server" />
<sd:WizardButton ID="BtnOk" runat="server" OnClick="BtnOk_Click" />
<sd:WizardButton ID="btnCancel" runat="server" />
</form>
</body>
</html>
