<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.UpdateInputValidation, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body id="body" runat="server">
<form id="UpdateForm" runat="server">
<asp:Label ID="lblTableName" runat="server" />
<asp:Label ID="lblFieldName" runat="server" />
<asp:Label ID="lblReq1" runat="server" />
<asp:TextBox ID="txtFieldName" runat="server" />
<asp:Label ID="lblValidationMessage" runat="server" />
<asp:Label ID="lblReq2" runat="server" />
<asp:TextBox ID="txtValidationMessage" runat="server" />
<asp:Label ID="lblRegularExpression" runat="server" />
<asp:Label ID="lblReq3" runat="server" />
<asp:TextBox ID="txtRegularExpression" runat="server" />
<asp:Label ID="lblLanguage" runat="server" />
<asp:Label ID="lblReq4" runat="server" />
<asp:DropDownList ID="cmbLanguage" runat="server" />
<asp:Button ID="btnUpdate" runat="server" OnClick="btnUpdate_Click" />
<input type="button" id="btnClose" runat="server" />
<input type="reset" id="btnReset" runat="server" />
</form>
</body>
</html>
