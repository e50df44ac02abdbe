<%@ Control Language="C#" Inherits="SelleZo.Sequence.Flowtime.Controls.VisualControl, SelleZo.Sequence.Flowtime.Controls" %>
<%@ Register TagPrefix="rsweb" Namespace="Microsoft.Reporting.WebForms" Assembly="Microsoft.ReportViewer.WebForms" %>
<asp:Panel ID="visualPanel" runat="server" />
<rsweb:ReportViewer ID="reportViewer" runat="server" />
