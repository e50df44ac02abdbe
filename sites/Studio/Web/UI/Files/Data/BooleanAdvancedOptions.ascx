<%@ Control Language="C#" Inherits="SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data.BooleanAdvancedOptions, SelleZo.Sequence.Files.Data.Design" %>
<asp:RadioButtonList ID="DefaultOptions" runat="server" AutoPostBack="true" OnSelectedIndexChanged="OnDefaultOptionsSelectedIndexChanged"><asp:ListItem Text="Default" Value="Default" /><asp:ListItem Text="Custom" Value="Custom" /></asp:RadioButtonList>
<asp:TextBox ID="BooleanTrueOptionTextBox" runat="server" />
<asp:RequiredFieldValidator ID="CustomValueTrueValidator" runat="server" ControlToValidate="BooleanTrueOptionTextBox" />
<asp:TextBox ID="BooleanFalseOptionTextBox" runat="server" />
<asp:RequiredFieldValidator ID="CustomValueFalseValidator" runat="server" ControlToValidate="BooleanFalseOptionTextBox" />
<asp:CheckBox ID="CaseSensitiveCheckBox" runat="server" />
<asp:Label ID="CaseSensitiveLabel" runat="server" />
