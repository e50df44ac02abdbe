<%@ Control Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.TabularVisualEditorForm, SelleZo.Sequence.Analytics.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="uc" TagName="VisualNameEditorForm" Src="~/Web/UI/Analytics/VisualNameEditorForm.ascx" %>
<asp:Repeater ID="SeriesFieldsRepeater" runat="server" />
<uc:VisualNameEditorForm ID="VisualNameEditor" runat="server" />
<asp:Label ID="SeriesFieldsLabel" runat="server" />
<asp:LinkButton ID="AddDataFieldLinkButton" runat="server" />
<asp:Image ID="AddFieldImage" runat="server" />
<rad:RadComboBox ID="KpiToApplyComboBox" runat="server" />
<rad:RadComboBox ID="FilterToApplyComboBox" runat="server" />
