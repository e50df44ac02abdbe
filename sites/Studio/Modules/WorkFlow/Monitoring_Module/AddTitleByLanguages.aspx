<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WorkFlow.Monitoring_Module.AddTitleByLanguages, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body id="body" runat="server">
<form id="form1" runat="server">
<table id="tblMain" runat="server">
<tr><td id="titleTop" runat="server"></td><td id="tableBottom" runat="server"></td></tr>
</table>
<asp:Label ID="lblLanguages" runat="server" />
<asp:Label ID="lblReq1" runat="server" />
<asp:DropDownList ID="ddLng" runat="server" />
<asp:Label ID="lblTitle" runat="server" />
<asp:Label ID="Label2" runat="server" />
<asp:TextBox ID="txtTitle" runat="server" />
<asp:Label ID="lblDesc" runat="server" />
<textarea id="txtDescription" runat="server"></textarea>
<asp:Button ID="btnSave" runat="server" OnClick="btnSave_Click" />
<asp:Button ID="btnSaveAndNew" runat="server" OnClick="btnSaveAndNew_Click" />
<input type="button" id="btnCancel" runat="server" />
</form>
</body>
</html>
