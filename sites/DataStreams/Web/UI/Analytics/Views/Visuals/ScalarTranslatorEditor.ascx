<%@ Control Language="C#" Inherits="SelleZo.Sequence.DataStreams.Design.Views.Visuals.ScalarTranslatorEditor, SelleZo.Sequence.DataStreams.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<rad:RadCheckBox ID="UseAggregationCheckbox" runat="server" />
<rad:RadComboBox ID="FieldsComboBox" runat="server" />
<rad:RadComboBox ID="AggFunctionsComboBox" runat="server" />
