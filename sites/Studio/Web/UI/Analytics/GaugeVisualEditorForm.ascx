<%@ Control Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.GaugeVisualEditorForm, SelleZo.Sequence.Analytics.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="uc" TagName="ChartVisualSeriesField" Src="~/Web/UI/Analytics/ChartVisualSeriesField.ascx" %>
<%@ Register TagPrefix="uc" TagName="VisualNameEditorForm" Src="~/Web/UI/Analytics/VisualNameEditorForm.ascx" %>
<asp:Repeater ID="GaugeTypesRepeater" runat="server"><ItemTemplate><asp:LinkButton ID="GaugeTypeLinkButton" runat="server" /><asp:Panel ID="GaugeTypeImage" runat="server" /></ItemTemplate></asp:Repeater>
<uc:VisualNameEditorForm ID="VisualNameEditor" runat="server" />
<asp:Label ID="SeriesFieldsLabel" runat="server" />
<uc:ChartVisualSeriesField ID="SeriesField" runat="server" />
<rad:RadComboBox ID="KpiToApplyComboBox" runat="server" />
<rad:RadComboBox ID="FilterToApplyComboBox" runat="server" />
<asp:Label ID="GaugeTypeLabel" runat="server" />
