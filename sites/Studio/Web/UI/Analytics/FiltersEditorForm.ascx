<%@ Control Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.FiltersEditorForm, SelleZo.Sequence.Analytics.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="uc" TagName="FilterConditionsEditor" Src="~/Web/UI/Analytics/FilterConditionsEditor.ascx" %>
<rad:RadGrid ID="FiltersGrid" runat="server" />
<uc:FilterConditionsEditor ID="FilterConditionsEditor" runat="server" />
