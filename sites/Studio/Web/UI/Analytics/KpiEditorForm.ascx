<%@ Control Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.KpiEditorForm, SelleZo.Sequence.Analytics.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="uc" TagName="KpiRangeEditorForm" Src="~/Web/UI/Analytics/KpiRangeEditorForm.ascx" %>
<rad:RadGrid ID="KpisGrid" runat="server" />
<uc:KpiRangeEditorForm ID="KpiRangeEditorForm" runat="server" />
