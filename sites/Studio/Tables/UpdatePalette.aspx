<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.UpdatePalette, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<table id="tblMain" runat="server"></table>
<asp:HiddenField ID="ColorListHiddenField" runat="server" />
<asp:Label ID="lblTitle" runat="server" />
<asp:Label ID="lblTableName" runat="server" />
<asp:Label ID="NameLabel" runat="server" />
<asp:TextBox ID="NameTextBox" runat="server" />
<asp:Label ID="DescriptionLabel" runat="server" />
<asp:TextBox ID="DescriptionTextBox" runat="server" />
<asp:Label ID="EditPaletteLabel" runat="server" />
<asp:Button ID="UpdateButton" runat="server" />
<asp:Button ID="CloseButton" runat="server" />
</form>
</body>
</html>
