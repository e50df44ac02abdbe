<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Solutions.MasterWorkflowDefinition, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<asp:RadioButton ID="NewWorkflow" runat="server" />
<asp:RadioButton ID="ExistingWorkflow" runat="server" />
<asp:Panel ID="noDefinePanel" runat="server" />
<asp:RadioButton ID="NoDefine" runat="server" />
<asp:Panel ID="workflowNamePanel" runat="server" />
<asp:TextBox ID="NewWorkflowNameTextBox" runat="server" />
<asp:RequiredFieldValidator ID="NewWorkflowNameRfv" ControlToValidate="NewWorkflowNameTextBox" runat="server" />
<asp:RegularExpressionValidator ID="Regularexpressionvalidator1" ControlToValidate="NewWorkflowNameTextBox" runat="server" />
<asp:CustomValidator ID="UniqueWorkflowNameValidator" runat="server" />
<asp:Panel ID="workflowSelectionPanel" runat="server" />
<rad:RadComboBox ID="workspaceComboBox" runat="server" />
<asp:CustomValidator ID="exsitingWorkflowValidator" runat="server" />
<asp:CustomValidator ID="uniqueMasterWorkflowValidator" runat="server" />
