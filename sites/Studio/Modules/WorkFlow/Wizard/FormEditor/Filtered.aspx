<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor.Filtered, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body>
<form id="Form1" runat="server">
<asp:Button ID="btnAction" runat="server" />
<asp:DropDownList ID="drpComboList" runat="server" AutoPostBack="true" OnSelectedIndexChanged="drpComboList_SelectedIndexChanged" />
<asp:TextBox ID="txtCurrentCombo" runat="server" />
<asp:DropDownList ID="drpFieldsList" runat="server" />
<asp:DropDownList ID="drpCurrentField" runat="server" />
<asp:Button ID="Button1" runat="server" OnClick="Button1_Click" />
</form>
</body>
</html>
