<%@ Control Language="C#" Inherits="SelleZo.Sequence.Flowtime.Controls.ActiveProcessesControl, SelleZo.Sequence.Flowtime.Controls" %>
<asp:Panel ID="ActiveProcessesPanel" runat="server" />
