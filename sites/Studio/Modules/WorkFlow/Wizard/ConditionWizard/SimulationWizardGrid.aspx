<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.ConditionWizard.SimulationWizardGrid, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body>
<form id="Form1" runat="server">
<asp:DataGrid ID="dgSim" runat="server"><Columns><asp:TemplateColumn><ItemTemplate><asp:TextBox ID="txtAct" runat="server" /><asp:TextBox ID="txtFunc" runat="server" /></ItemTemplate></asp:TemplateColumn></Columns></asp:DataGrid>
<asp:Button ID="btnAdd" runat="server" OnClick="btnAdd_Click" />
<asp:Button ID="btnFinish" runat="server" OnClick="btnFinish_Click" />
</form>
</body>
</html>
