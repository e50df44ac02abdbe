<%@ Control Language="C#" Inherits="SelleZo.Sequence.DataStreams.Design.Views.Visuals.TableToLabelValueDataTranslatorEditor, SelleZo.Sequence.DataStreams.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<rad:RadCheckBox ID="UseAggregationCheckbox" runat="server" />
<rad:RadComboBox ID="LabelsComboBox" runat="server" />
<rad:RadComboBox ID="ValuesComboBox" runat="server" />
<rad:RadComboBox ID="AggFunctionsComboBox" runat="server" />
