<%@ Control Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.DimensionsEditorForm, SelleZo.Sequence.Analytics.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="uc" TagName="DimensionTypeEditor" Src="~/Web/UI/Analytics/DimensionTypeEditor.ascx" %>
<rad:RadListBox ID="AvailableDataColumns" runat="server" />
<rad:RadListBox ID="SelectedDataColumns" runat="server" />
<uc:DimensionTypeEditor ID="DimensionTypeEditor" runat="server" />
