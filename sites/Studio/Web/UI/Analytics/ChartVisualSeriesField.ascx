<%@ Control Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.ChartVisualSeriesField, SelleZo.Sequence.Analytics.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<rad:RadComboBox ID="SeriesFieldComboBox" runat="server" DataTextField="Name" DataValueField="Id" AutoPostBack="true" OnSelectedIndexChanged="OnSeriesFieldComboBoxSelectedIndexChanged" />
<rad:RadComboBox ID="SeriesAggregateComboBox" runat="server" AutoPostBack="true" OnSelectedIndexChanged="SeriesAggregateComboBoxSelectedIndexChanged" />
<asp:ImageButton ID="DeleteXAxisField" runat="server" AlternateText="Delete" OnClick="OnDeleteXAxisFieldClick" />
