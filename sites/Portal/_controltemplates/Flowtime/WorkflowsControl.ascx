<%@ Control Language="C#" Inherits="SelleZo.Sequence.Flowtime.Controls.WorkflowsControl, SelleZo.Sequence.Flowtime.Controls" %>
<asp:Panel ID="ProcessesContainer" runat="server" />
