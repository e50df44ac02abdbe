<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor.Simulation.SimulateResources, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body>
<form id="Form1" runat="server">
<asp:Label ID="lblDefaultAllocation" runat="server" />
<asp:TextBox ID="txtDefaultAllocation" runat="server" />
<asp:Label ID="lblDuration" runat="server" />
<asp:TextBox ID="txtDuration" runat="server" />
<asp:Button ID="btnUpdate" runat="server" OnClick="btnUpdate_Click" />
</form>
</body>
</html>
