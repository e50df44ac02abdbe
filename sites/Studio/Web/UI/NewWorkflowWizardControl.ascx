<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.NewWorkflowWizardControl, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<asp:TextBox ID="txtWorkflowName" runat="server" />
<asp:CustomValidator ID="CustomValidatorExistingWorkflowName" runat="server" />
<asp:TextBox ID="txtWorkflowAlias" runat="server" />
<asp:TextBox ID="txtWorkflowDescription" runat="server" />
<asp:Panel ID="PermissionTypePanel" runat="server" />
<rad:RadRadioButtonList ID="PermissionTypesRadioList" runat="server" />
