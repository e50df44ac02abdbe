<%@ Control Language="C#" Inherits="SelleZo.Sequence.Flowtime.Controls.ProcessInstancesGridControl, SelleZo.Sequence.Flowtime.Controls" %>
<asp:Panel ID="InstancesContainer" runat="server" />
