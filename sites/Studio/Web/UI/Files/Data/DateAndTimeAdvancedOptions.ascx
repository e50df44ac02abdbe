<%@ Control Language="C#" Inherits="SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data.DateAndTimeAdvancedOptions, SelleZo.Sequence.Files.Data.Design" %>
<asp:RadioButton ID="DefaultOptionsRadioButton" runat="server" GroupName="Format" AutoPostBack="true" OnCheckedChanged="OnDefaultOptionsRadioButtonCheckedChanged" />
<asp:Label ID="DefaultOptionsLabel" runat="server" />
<asp:RadioButton ID="StandardFormatRadioButton" runat="server" GroupName="Format" AutoPostBack="true" OnCheckedChanged="OnStandardFormatRadioButtonCheckedChanged" />
<asp:DropDownList ID="StandardFormatDropDownList" runat="server" />
<asp:RadioButton ID="CustomValueRadioButton" runat="server" GroupName="Format" AutoPostBack="true" OnCheckedChanged="OnCustomValueRadioButtonCheckedChanged" />
<asp:Label ID="CustomValueLabel" runat="server" />
<asp:TextBox ID="CustomValueTextBox" runat="server" />
