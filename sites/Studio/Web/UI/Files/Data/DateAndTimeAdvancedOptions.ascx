<%@ Control Language="C#" Inherits="SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data.DateAndTimeAdvancedOptions, SelleZo.Sequence.Files.Data.Design" %>
<asp:RadioButton ID="DefaultOptionsRadioButton" runat="server" />
<asp:Label ID="DefaultOptionsLabel" runat="server" />
<asp:RadioButton ID="StandardFormatRadioButton" runat="server" />
<asp:DropDownList ID="StandardFormatDropDownList" runat="server" />
<asp:RadioButton ID="CustomValueRadioButton" runat="server" />
<asp:Label ID="CustomValueLabel" runat="server" />
<asp:TextBox ID="CustomValueTextBox" runat="server" />
