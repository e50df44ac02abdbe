<%@ Control Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.Expressions.BusinessRuleExpressionWizard, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<asp:Wizard ID="BreWizard" runat="server"><HeaderTemplate><sd:HelpLinkButton ID="helpLinkButton" runat="server" /><asp:Literal ID="HeaderTitleLiteral" runat="server" /></HeaderTemplate><WizardSteps><asp:TemplatedWizardStep ID="BusinessRuleList" runat="server" /></WizardSteps></asp:Wizard>
