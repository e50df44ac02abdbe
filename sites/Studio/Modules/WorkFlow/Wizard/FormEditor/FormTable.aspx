<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor.FormTable, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="Form1" runat="server">
<input type="button" id="Button4" runat="server" />
<asp:RadioButton ID="RadioButton1" runat="server" />
<asp:RadioButton ID="RadioButton2" runat="server" />
<select id="selectForm" runat="server"></select>
<select id="selectExt" runat="server"></select>
<input type="text" id="txtTo" runat="server" />
<input type="text" id="txtVal" runat="server" />
<input type="text" id="txtTableLink" runat="server" />
<input type="text" id="txtID" runat="server" />
<input type="text" id="txtFieldName" runat="server" />
<input type="text" id="txtFieldValue" runat="server" />
<asp:Button ID="KeyValueButton" runat="server" />
<input type="text" id="txtSecondaryFieldName" runat="server" />
<input type="text" id="txtSecondaryFieldValue" runat="server" />
<asp:Button ID="SecondaryKeyValueButton" runat="server" />
<asp:TextBox ID="txtConnectionString" runat="server" />
<asp:Button ID="btnConnectionString" runat="server" />
<input type="checkbox" id="chkDuplicatable" runat="server" />
<input type="checkbox" id="chkCustView" runat="server" />
<sd:WizardButton ID="btnNew" runat="server" OnClick="btnNew_Click" />
<sd:WizardButton ID="btnNext" runat="server" OnClick="btnNext_Click" />
<sd:WizardButton ID="btnBack" runat="server" />
<input type="hidden" id="HidTableName" runat="server" />
<input type="hidden" id="HidTableLink" runat="server" />
</form>
</body>
</html>
