<%@ Control Language="C#" Inherits="SelleZo.Sequence.Flowtime.Controls.MostlyUsedProcessesControl, SelleZo.Sequence.Flowtime.Controls" %>
<asp:Panel ID="MostlyUsedProcessesPanel" runat="server" />
