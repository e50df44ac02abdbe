<%@ Control Language="C#" Inherits="SelleZo.Sequence.DataStreams.Design.Views.Visuals.VisualFormatMultiSeries, SelleZo.Sequence.DataStreams.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="visuals11" Namespace="SelleZo.Sequence.DataStreams.Design.Views.Visuals" Assembly="SelleZo.Sequence.DataStreams.Design" %>
<%@ Register TagPrefix="uc" TagName="VisualFormatAdvanced" Src="~/Web/UI/Analytics/Views/Visuals/VisualFormatAdvanced.ascx" %>
<%@ Register TagPrefix="uc" TagName="VisualPreviewView" Src="~/Web/UI/Analytics/Views/Visuals/VisualPreviewView.ascx" %>
<asp:Panel ID="BasicFormatterPanel" runat="server" />
<rad:RadCheckBox ID="ShowCategoryCheckBox" runat="server" />
<asp:TextBox ID="ShowCategoryTextbox" runat="server" />
<rad:RadCheckBox ID="ShowValueCheckbox" runat="server" />
<asp:TextBox ID="ShowValueTextBox" runat="server" />
<rad:RadCheckBox ID="AddValuePrefixCheckbox" runat="server" />
<asp:TextBox ID="AddValuePrefixTextBox" runat="server" />
<rad:RadCheckBox ID="AddValueSuffixCheckbox" runat="server" />
<asp:TextBox ID="AddValueSuffixTextBox" runat="server" />
<rad:RadComboBox ID="GridLinesComboBox" runat="server" />
<rad:RadComboBox ID="LegendComboBox" runat="server" />
<visuals11:ColorPalettePicker ID="ColorPalettePickerControl" runat="server" />
<asp:Panel ID="AdvancedFormatterPanel" runat="server" />
<uc:VisualFormatAdvanced ID="AdvancedFormatControl" runat="server" />
<asp:Panel ID="FormatOptionsPanel" runat="server" />
<asp:LinkButton ID="OptionsTypeButton" runat="server" />
<uc:VisualPreviewView ID="VisualPreview" runat="server" />
