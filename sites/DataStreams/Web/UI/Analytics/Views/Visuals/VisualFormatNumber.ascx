<%@ Control Language="C#" Inherits="SelleZo.Sequence.DataStreams.Design.Views.Visuals.VisualFormatNumber, SelleZo.Sequence.DataStreams.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="uc" TagName="VisualFormatAdvanced" Src="~/Web/UI/Analytics/Views/Visuals/VisualFormatAdvanced.ascx" %>
<%@ Register TagPrefix="uc" TagName="VisualPreviewView" Src="~/Web/UI/Analytics/Views/Visuals/VisualPreviewView.ascx" %>
<asp:Panel ID="BasicFormatterPanel" runat="server" />
<rad:RadCheckBox ID="AddValuePrefixCheckbox" runat="server" AutoPostBack="true" OnCheckedChanged="OnAddValuePrefixCheckboxCheckedChanged" />
<asp:TextBox ID="AddValuePrefixTextBox" runat="server" OnTextChanged="OnAddValuePrefixTextBoxTextChanged" />
<rad:RadCheckBox ID="AddValueSuffixCheckbox" runat="server" AutoPostBack="true" OnCheckedChanged="OnAddValueSuffixCheckboxCheckedChanged" />
<asp:TextBox ID="AddValueSuffixTextBox" runat="server" OnTextChanged="OnAddValueSuffixTextBoxTextChanged" />
<rad:RadComboBox ID="FontWeightComboBox" runat="server" OnSelectedIndexChanged="OnFontWeightComboBoxSelectedIndexChanged"><Items><rad:RadComboBoxItem Text="Normal" Value="normal" /><rad:RadComboBoxItem Text="Bold" Value="bold" /></Items></rad:RadComboBox>
<asp:Panel ID="AdvancedFormatterPanel" runat="server" />
<uc:VisualFormatAdvanced ID="AdvancedFormatControl" runat="server" />
<asp:Panel ID="FormatOptionsPanel" runat="server" />
<asp:LinkButton ID="OptionsTypeButton" runat="server" OnClick="OnOptionsTypeButtonClicked" />
<uc:VisualPreviewView ID="VisualPreview" runat="server" />
