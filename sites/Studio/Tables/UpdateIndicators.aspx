<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.UpdateIndicators, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body id="body" runat="server">
<form id="form1" runat="server">
<table id="tblAddButtons" runat="server"></table>
<table id="tblUpdateButtons" runat="server"></table>
<asp:Label ID="lblTableName" runat="server" />
<asp:Label ID="lblName" runat="server" />
<asp:Label ID="lblReq1" runat="server" />
<asp:TextBox ID="txtName" runat="server" />
<asp:Label ID="lblDescription" runat="server" />
<asp:TextBox ID="txtDescription" runat="server" />
<asp:Button ID="btnAdd" runat="server" OnClick="btnAdd_Click" />
<input type="button" id="btnCancel" runat="server" />
<input type="reset" id="btnReset" runat="server" />
<asp:Button ID="btnUpdate" runat="server" OnClick="btnUpdate_Click" />
<asp:Button ID="btnDelete" runat="server" Text="Delete" OnClick="btnDelete_Click" />
<input type="button" id="btnClose" runat="server" />
<input type="reset" id="btnResetU" runat="server" />
</form>
</body>
</html>
