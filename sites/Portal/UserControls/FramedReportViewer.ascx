<%@ Control Language="C#" Inherits="SelleZo.Sequence.Runtime.Web.UI.UserControls.FramedReportViewer, SelleZo.Sequence.Runtime.Web.UI" %>
<%@ Register TagPrefix="rsweb" Namespace="Microsoft.Reporting.WebForms" Assembly="Microsoft.ReportViewer.WebForms" %>
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate>
<rsweb:ReportViewer ID="reportViewer" runat="server" />
</ContentTemplate></asp:UpdatePanel>
