<%@ Control Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.VisualEditorForm, SelleZo.Sequence.Analytics.Design" %>
<%@ Register TagPrefix="uc" TagName="ChartVisualEditorForm" Src="~/Web/UI/Analytics/ChartVisualEditorForm.ascx" %>
<%@ Register TagPrefix="uc" TagName="GaugeVisualEditorForm" Src="~/Web/UI/Analytics/GaugeVisualEditorForm.ascx" %>
<%@ Register TagPrefix="uc" TagName="TabularVisualEditorForm" Src="~/Web/UI/Analytics/TabularVisualEditorForm.ascx" %>
<asp:MultiView ID="VisualTypeEditorMultiView" runat="server">
<asp:View ID="ChartVisualView" runat="server"><uc:ChartVisualEditorForm ID="ChartVisualEdiorForm" runat="server" /></asp:View>
<asp:View ID="TabularVisualView" runat="server"><uc:TabularVisualEditorForm ID="TabularVisualEditorForm" runat="server" /></asp:View>
<asp:View ID="GaugeVisualView" runat="server"><uc:GaugeVisualEditorForm ID="GaugeVisualEditorForm" runat="server" /></asp:View>
</asp:MultiView>
<asp:Panel ID="VisualEditorFormPanel" runat="server" />
<asp:Label ID="VisualNameLabel" runat="server" />
