<%@ Control Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.ChartVisualSeriesField, SelleZo.Sequence.Analytics.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<rad:RadComboBox ID="SeriesFieldComboBox" runat="server" />
<rad:RadComboBox ID="SeriesAggregateComboBox" runat="server" />
<asp:ImageButton ID="DeleteXAxisField" runat="server" />
