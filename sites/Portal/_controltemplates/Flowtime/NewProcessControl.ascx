<%@ Control Language="C#" Inherits="SelleZo.Sequence.Flowtime.Controls.NewProcessControl, SelleZo.Sequence.Flowtime.Controls" %>
<asp:Panel ID="newProcessPanel" runat="server" />
