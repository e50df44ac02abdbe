<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor.ChangeActivityForm, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head id="Head1" runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="PageScriptManager" runat="server" />
<input type="text" id="txtText" runat="server" />
<asp:RadioButton ID="radioType1" runat="server" GroupName="radioType" AutoPostBack="true" OnCheckedChanged="radioType_CheckedChanged" />
<asp:RadioButton ID="radioType2" runat="server" GroupName="radioType" AutoPostBack="true" OnCheckedChanged="radioType_CheckedChanged" />
<asp:RadioButton ID="radioType3" runat="server" GroupName="radioType" AutoPostBack="true" OnCheckedChanged="radioType_CheckedChanged" />
<asp:UpdatePanel ID="formPanel" runat="server" />
<asp:Label ID="lblFormsListTitle" runat="server" />
<asp:Panel ID="pnlNewForm" runat="server" />
<asp:Panel ID="pnlDuplicateForm" runat="server" />
<rad:RadComboBox ID="WorkflowSpaceListComboBox" runat="server" DataTextField="Name" DataValueField="Id" AutoPostBack="true" OnSelectedIndexChanged="OnWorkflowSpaceListComboBoxSelectedIndexChanged" />
<rad:RadComboBox ID="WorkflowListComboBox" runat="server" DataTextField="Name" DataValueField="Id" AutoPostBack="true" OnSelectedIndexChanged="OnWorkflowListComboBoxSelectedIndexChanged" />
<rad:RadComboBox ID="FormListComboBox" runat="server" DataTextField="Title" DataValueField="Id" AutoPostBack="true" OnSelectedIndexChanged="OnFormListComboBoxSelectedIndexChanged" />
<asp:Panel ID="pnlUseExistingForm" runat="server" />
<asp:DropDownList ID="ddlCurrentFormList" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlForms_SelectedIndexChanged" />
<input type="hidden" id="txtFormId" runat="server" />
<input type="hidden" id="txtActivityId" runat="server" />
<sd:WizardButton ID="btnNext" runat="server" OnClick="btnNext_Click" />
<sd:WizardButton ID="btnBack" runat="server" />
</form>
</body>
</html>
