<%@ Control Language="C#" Inherits="SelleZo.Sequence.DataStreams.Design.Views.Visuals.VisualFormatMultiSeries, SelleZo.Sequence.DataStreams.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="visuals11" Namespace="SelleZo.Sequence.DataStreams.Design.Views.Visuals" Assembly="SelleZo.Sequence.DataStreams.Design" %>
<%@ Register TagPrefix="uc" TagName="VisualFormatAdvanced" Src="~/Web/UI/Analytics/Views/Visuals/VisualFormatAdvanced.ascx" %>
<%@ Register TagPrefix="uc" TagName="VisualPreviewView" Src="~/Web/UI/Analytics/Views/Visuals/VisualPreviewView.ascx" %>
<asp:Panel ID="BasicFormatterPanel" runat="server" />
<rad:RadCheckBox ID="ShowCategoryCheckBox" runat="server" AutoPostBack="true" OnCheckedChanged="OnShowCategoryCheckBoxCheckedChanged" />
<asp:TextBox ID="ShowCategoryTextbox" runat="server" OnTextChanged="OnShowCategoryTextboxTextChanged" />
<rad:RadCheckBox ID="ShowValueCheckbox" runat="server" AutoPostBack="true" OnCheckedChanged="OnShowValueCheckboxCheckedChanged" />
<asp:TextBox ID="ShowValueTextBox" runat="server" OnTextChanged="OnShowValueTextBoxTextChanged" />
<rad:RadCheckBox ID="AddValuePrefixCheckbox" runat="server" AutoPostBack="true" OnCheckedChanged="OnAddValuePrefixCheckboxCheckedChanged" />
<asp:TextBox ID="AddValuePrefixTextBox" runat="server" OnTextChanged="OnAddValuePrefixTextBoxTextChanged" />
<rad:RadCheckBox ID="AddValueSuffixCheckbox" runat="server" AutoPostBack="true" OnCheckedChanged="OnAddValueSuffixCheckboxCheckedChanged" />
<asp:TextBox ID="AddValueSuffixTextBox" runat="server" OnTextChanged="OnAddValueSuffixTextBoxTextChanged" />
<rad:RadComboBox ID="GridLinesComboBox" runat="server" OnSelectedIndexChanged="OnGridLinesComboBoxSelectedIndexChanged"><Items><rad:RadComboBoxItem Text="None" Value="" /><rad:RadComboBoxItem Text="Dashed" Value="dashed" /><rad:RadComboBoxItem Text="Solid" Value="solid" /></Items></rad:RadComboBox>
<rad:RadComboBox ID="LegendComboBox" runat="server" OnSelectedIndexChanged="OnLegendComboBoxSelectedIndexChanged"><Items><rad:RadComboBoxItem Text="None" Value="" /><rad:RadComboBoxItem Text="Bottom" Value="bottom" /><rad:RadComboBoxItem Text="Right" Value="right" /></Items></rad:RadComboBox>
<visuals11:ColorPalettePicker ID="ColorPalettePickerControl" runat="server" />
<asp:Panel ID="AdvancedFormatterPanel" runat="server" />
<uc:VisualFormatAdvanced ID="AdvancedFormatControl" runat="server" />
<asp:Panel ID="FormatOptionsPanel" runat="server" />
<asp:LinkButton ID="OptionsTypeButton" runat="server" OnClick="OnOptionsTypeButtonClicked" />
<uc:VisualPreviewView ID="VisualPreview" runat="server" />
