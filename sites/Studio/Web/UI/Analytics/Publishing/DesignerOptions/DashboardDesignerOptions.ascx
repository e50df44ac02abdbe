<%@ Control Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.Publishing.DesignerOptions.DashboardDesignerOptions, SelleZo.Sequence.Analytics.Design" %>
<asp:Label ID="lblReportingServices" runat="server" />
<asp:Label ID="lblReportingServicesWebService" runat="server" />
<asp:TextBox ID="txtReportingServicesUrl" runat="server" />
<asp:Label ID="lblReportingServicesCredentials" runat="server" />
<asp:TextBox ID="txtReportingServicesCredentials" runat="server" />
<asp:Button ID="btnReportingServicesCredentials" runat="server" />
<asp:Label ID="lblSharePoint" runat="server" />
<asp:Label ID="lblPageListUrl" runat="server" />
<asp:TextBox ID="txtPageListUrl" runat="server" />
<asp:Label ID="lblSharePointCredentials" runat="server" />
<asp:TextBox ID="txtSharePointCredentials" runat="server" />
<asp:Button ID="btnSharePointCredentials" runat="server" />
