<%@ Control Language="C#" Inherits="SelleZo.Sequence.Flowtime.Controls.AddDelegationControl, SelleZo.Sequence.Flowtime.Controls" %>
<asp:Panel ID="AddDelegationTopPanel" runat="server">
<asp:Label ID="DelegatorLabel" runat="server" />
<asp:Label ID="DelegatorDisplayNameLabel" runat="server" />
<asp:Label ID="DelegateeLabel" runat="server" />
<asp:TextBox ID="UsersTextBox" runat="server" />
<asp:Label ID="DelegateeDisplayNameLabel" runat="server" />
<asp:RequiredFieldValidator ID="DelegateeRequiredFieldValidator" runat="server" ControlToValidate="UsersTextBox" />
<asp:CompareValidator ID="DelegateeCompareValidator" runat="server" ControlToValidate="UsersTextBox" Operator="NotEqual" />
<asp:Label ID="FromDateLabel" runat="server" />
<asp:TextBox ID="FromDatePickerTextBox" runat="server" />
<asp:RequiredFieldValidator ID="FromDatePickerRequiredFieldValidator" runat="server" ControlToValidate="FromDatePickerTextBox" />
<asp:CompareValidator ID="FromDatePickerCompareValidator" runat="server" ControlToValidate="FromDatePickerTextBox" Operator="DataTypeCheck" Type="Date" />
<asp:CustomValidator ID="FromDatePickerCustomValidator" runat="server" ControlToValidate="FromDatePickerTextBox" OnServerValidate="OnStartDateServerValidate" />
<asp:Label ID="ToDateLabel" runat="server" />
<asp:TextBox ID="ToDatePickerTextBox" runat="server" />
<asp:CompareValidator ID="ToDatePickerCompareValidator" runat="server" ControlToValidate="ToDatePickerTextBox" Operator="DataTypeCheck" Type="Date" />
<asp:CustomValidator ID="ToDatePickerCustomValidator" runat="server" ControlToValidate="ToDatePickerTextBox" OnServerValidate="OnEndDateServerValidate" />
<asp:CompareValidator ID="ToDatePickerCompareValidator2" runat="server" ControlToValidate="ToDatePickerTextBox" ControlToCompare="FromDatePickerTextBox" Operator="GreaterThanEqual" Type="Date" />
</asp:Panel>
