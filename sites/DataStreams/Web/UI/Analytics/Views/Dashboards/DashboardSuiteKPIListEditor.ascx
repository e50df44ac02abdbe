<%@ Control Language="C#" Inherits="SelleZo.Sequence.DataStreams.Design.Views.Dashboards.DashboardSuiteKPIListEditor, SelleZo.Sequence.DataStreams.Design" %>
<asp:UpdatePanel ID="UpdatePanel1" runat="server" />
<asp:HiddenField ID="NewKPIField" runat="server" />
<asp:ListBox ID="KPIList" runat="server" />
<asp:Button ID="AddButton" runat="server" />
<asp:Button ID="EditButton" runat="server" />
<asp:Button ID="RemoveButton" runat="server" />
