<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Common.Pages.FontInfo, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="FontInfoPage" runat="server"><ContentTemplate><asp:ListBox ID="fontFamilyListBox" runat="server" /><asp:ListBox ID="fontSizeListBox" runat="server" /><asp:ListBox ID="fontStyleListBox" runat="server" /><asp:TextBox ID="fontFamilyTextBox" runat="server" /><asp:TextBox ID="fontStyleTextBox" runat="server" /><asp:TextBox ID="fontSizeTextBox" runat="server" /><asp:CheckBox ID="underlineChk" runat="server" /><asp:CheckBox ID="strikeoutChk" runat="server" /><asp:CheckBox ID="overlineChk" runat="server" /><div id="sampleDiv" runat="server"></div></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
