<%@ Control Language="C#" Inherits="SelleZo.Sequence.DataStreams.Design.Views.Visuals.VisualFormatLineColumnBar, SelleZo.Sequence.DataStreams.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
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
<rad:RadColorPicker ID="ColorPalettePickerControl" runat="server" />
<asp:Panel ID="AdvancedFormatterPanel" runat="server" />
<uc:VisualFormatAdvanced ID="AdvancedFormatControl" runat="server" />
<asp:Panel ID="FormatOptionsPanel" runat="server" />
<asp:LinkButton ID="OptionsTypeButton" runat="server" />
<uc:VisualPreviewView ID="VisualPreview" runat="server" />
