<%@ Control Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.ChartVisualEditorForm, SelleZo.Sequence.Analytics.Design" %>
<%@ Register TagPrefix="uc" TagName="ChartVisualCategoryField" Src="~/Web/UI/Analytics/ChartVisualCategoryField.ascx" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="uc" TagName="VisualNameEditorForm" Src="~/Web/UI/Analytics/VisualNameEditorForm.ascx" %>
<asp:Repeater ID="ChartTypesRepeater" runat="server"><ItemTemplate><asp:Panel ID="ChartTypePanel" runat="server" /><asp:LinkButton ID="ChartTypeLinkButton" runat="server" /><asp:Label ID="ChartTypeNameLabel" runat="server" /></ItemTemplate></asp:Repeater>
<asp:Repeater ID="CategoryFieldsRepeater" runat="server"><ItemTemplate><uc:ChartVisualCategoryField ID="ChartCategoryField" runat="server" /></ItemTemplate></asp:Repeater>
<asp:Repeater ID="SeriesFieldsRepeater" runat="server" />
<asp:Repeater ID="ChartSubTypeRepeater" runat="server"><ItemTemplate><asp:LinkButton ID="ChartSubTypeLinkButton" runat="server" /><asp:Panel ID="ChartSubTypeImage" runat="server" /></ItemTemplate></asp:Repeater>
<asp:UpdatePanel ID="ChartTypeUpdatePanel" runat="server" />
<uc:VisualNameEditorForm ID="VisualNameEditor" runat="server" />
<asp:Label ID="CategoryFieldsLabel" runat="server" />
<asp:LinkButton ID="AddCategoryLinkButton" runat="server" />
<asp:Image ID="Image1" runat="server" />
<asp:Label ID="YAxisFieldLabel" runat="server" />
<asp:CheckBox ID="ShowDataLabelsCheckBox" runat="server" />
<asp:CheckBox ID="ShowTopNCheckBox" runat="server" />
<rad:RadNumericTextBox ID="TopNNumericTextBox" runat="server" />
<rad:RadComboBox ID="LegendPositionComboBox" runat="server" />
<rad:RadComboBox ID="ColorPaletteComboBox" runat="server"><ItemTemplate><asp:Panel ID="ColorPaletteImage" runat="server" /><asp:Literal ID="ColorPaletteNameLiteral" runat="server" /></ItemTemplate></rad:RadComboBox>
<rad:RadComboBox ID="FilterToApplyComboBox" runat="server" />
<asp:Label ID="DrillDownLabel" runat="server" />
<rad:RadTextBox ID="DrillDownRadTextBox" runat="server" />
<asp:Label ID="ChartSubTypeLabel" runat="server" />
