<%@ Control Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.TabularVisualEditorForm, SelleZo.Sequence.Analytics.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="uc" TagName="VisualNameEditorForm" Src="~/Web/UI/Analytics/VisualNameEditorForm.ascx" %>
<%@ Register TagPrefix="uc" TagName="ChartVisualCategoryField" Src="~/Web/UI/Analytics/ChartVisualCategoryField.ascx" %>
<asp:Repeater ID="SeriesFieldsRepeater" runat="server" OnItemCommand="OnSeriesFieldsRepeaterItemCommand"><ItemTemplate><uc:ChartVisualCategoryField ID="DetailField" runat="server" /></ItemTemplate></asp:Repeater>
<uc:VisualNameEditorForm ID="VisualNameEditor" runat="server" />
<asp:Label ID="SeriesFieldsLabel" runat="server" />
<asp:LinkButton ID="AddDataFieldLinkButton" runat="server" Text="Add field" OnClick="OnAddDataFieldLinkButtonClick" />
<asp:Image ID="AddFieldImage" runat="server" />
<rad:RadComboBox ID="KpiToApplyComboBox" runat="server" DataTextField="Name" DataValueField="Id" OnItemDataBound="OnKpiToApplyComboBoxItemDataBound" OnSelectedIndexChanged="OnKpiToApplyComboBoxSelectedIndexChanged" />
<rad:RadComboBox ID="FilterToApplyComboBox" runat="server" DataTextField="Name" DataValueField="Id" CheckBoxes="true" OnItemDataBound="OnFilterToApplyComboBoxItemDataBound" OnItemChecked="OnFilterToApplyComboBoxItemChecked" />
