<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Activities.SharePointListener.SharePointListenerConnectionWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="ConnectionStringPage" runat="server"><ContentTemplate><asp:Label ID="WorkflowNameLabel" runat="server" /><asp:Label ID="ActivityNameLabel" runat="server" /><asp:DropDownList ID="WebServicePathDropDownList" runat="server" /><asp:DropDownList ID="ListEventsDropDownList" runat="server" /><asp:TextBox ID="ListLocationTextBox" runat="server" /><asp:ImageButton ID="ImgGoButton" AlternateText="Go" CausesValidation="false" OnClick="OnImgGoButtonClick" runat="server" /><asp:TextBox ID="ConditionTextBox" runat="server" /><asp:TextBox ID="WebGuidTextBox" runat="server" /><asp:TextBox ID="SourceGuidTextBox" runat="server" /><asp:TextBox ID="SiteGuidTextBox" runat="server" /><asp:CheckBox ID="EnabledCheckBox" runat="server" /><asp:CheckBox ID="SyncCheckBox" runat="server" /><asp:HiddenField ID="RowIdHiddenField" runat="server" /><asp:HiddenField ID="ConditionHiddenField" runat="server" /><asp:Button ID="ConditionButton" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
