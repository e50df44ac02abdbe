<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Activities.Data.DataActivityTransactionDetails, SelleZo.Sequence.Design" %>
<asp:Label ID="Label2" runat="server" />
<asp:CheckBox ID="EnableTransactionCheckBox" AutoPostBack="true" OnCheckedChanged="OnEnableTransactionCheckBoxCheckedChanged" runat="server" />
<asp:Label ID="TransactionTimeoutLabel" runat="server" />
<asp:Label ID="Label1" runat="server" />
<asp:TextBox ID="TransactionTimeoutTextBox" runat="server" />
<asp:TextBox ID="MaximumRowsToProcessTextBox" runat="server" />
<asp:CheckBox ID="FailOnMaximumRowsCheckBox" runat="server" />
<asp:RequiredFieldValidator ID="TransactionTimeoutRequiredValidator" ControlToValidate="TransactionTimeoutTextBox" runat="server" />
<asp:RegularExpressionValidator ID="TransactionTimeoutRegExValidator" ControlToValidate="TransactionTimeoutTextBox" runat="server" />
<asp:RegularExpressionValidator ID="MaximumRowsRegExValidator" ControlToValidate="MaximumRowsToProcessTextBox" runat="server" />
<asp:RequiredFieldValidator ID="MaximumRowsToProcessTextBoxReqFieldValidator" ControlToValidate="MaximumRowsToProcessTextBox" runat="server" />
