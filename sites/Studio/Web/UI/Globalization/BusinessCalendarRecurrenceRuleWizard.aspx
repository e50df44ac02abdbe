<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Globalization.BusinessCalendarRecurrenceRuleWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="BusinessCalendarRecurrenceRuleEditor" Src="~/Web/UI/Globalization/BusinessCalendarRecurrenceRuleEditor.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="CreateNewBusinessCalendarRecurrenceRulePage" runat="server"><ContentTemplate><uc:BusinessCalendarRecurrenceRuleEditor ID="BusinessCalendarRecurrenceRuleEditor" runat="server" /><asp:Button ID="Ok" runat="server" /><asp:Button ID="Cancel" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
