<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.UpdateStopLights, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<html>
<head runat="server"></head>
<body id="body" runat="server">
<form id="form1" runat="server">
<asp:ScriptManager ID="scriptManager1" runat="server" />
<table id="tblAddButtons" runat="server"></table>
<table id="tblUpdateButtons" runat="server"></table>
<asp:Label ID="lblTableName" runat="server" />
<asp:Label ID="lblIndicator" runat="server" />
<asp:Label ID="lblReq1" runat="server" />
<asp:DropDownList ID="cmbIndicators" runat="server" />
<asp:Label ID="lblFromValue" runat="server" />
<asp:Label ID="lblReq2" runat="server" />
<asp:TextBox ID="txtFromValue" runat="server" />
<asp:Label ID="lblToValue" runat="server" />
<asp:Label ID="lblReq3" runat="server" />
<asp:TextBox ID="txtToValue" runat="server" />
<asp:Label ID="lblColor" runat="server" />
<asp:Label ID="lblReq4" runat="server" />
<rad:RadColorPicker ID="cpCoclor" runat="server" />
<asp:Button ID="btnAdd" runat="server" OnClick="btnAdd_Click" />
<input type="button" id="btnCancel" runat="server" />
<input type="button" id="btnReset" runat="server" />
<asp:Button ID="btnUpdate" runat="server" OnClick="btnUpdate_Click" />
<input type="button" id="btnClose" runat="server" />
<input type="button" id="btnResetU" runat="server" />
</form>
</body>
</html>
