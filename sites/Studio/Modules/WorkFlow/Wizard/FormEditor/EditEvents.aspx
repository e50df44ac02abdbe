<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor.EditEvents, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="Form1" runat="server">
<asp:DropDownList ID="SelFields" runat="server" />
<textarea id="TxtActionInfo" runat="server"></textarea>
<asp:DropDownList ID="SelEventType" runat="server" />
<sd:WizardButton ID="BtnDebugger" runat="server" />
<sd:WizardButton ID="BtnApply" runat="server" />
<sd:WizardButton ID="BtnFinish" runat="server" />
<sd:WizardButton ID="BtnBack" runat="server" />
</form>
</body>
</html>
