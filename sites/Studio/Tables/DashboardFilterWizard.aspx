<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.DashboardFilterWizard, SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body>
<form id="Form1" runat="server">
<table id="tblMain" runat="server"></table>
<asp:HiddenField ID="DashboardFilterIdHiddenField" runat="server" />
<asp:HiddenField ID="DashboardFilterFormIdHiddenField" runat="server" />
<asp:Label ID="lblTitle" runat="server" />
<asp:Label ID="lblTableName" runat="server" />
<asp:Label ID="NameLabel" runat="server" />
<asp:TextBox ID="NameTextBox" runat="server" />
<asp:Label ID="DescriptionLabel" runat="server" />
<asp:TextBox ID="DescriptionTextBox" runat="server" />
<asp:Label ID="EditFilterLabel" runat="server" />
<input type="button" id="EditFilterButton" runat="server" />
<asp:Label ID="EditMappingLabel" runat="server" />
<input type="button" id="EditMappingButton" runat="server" />
<asp:Button ID="UpdateButton" runat="server" />
<asp:Button ID="CloseButton" runat="server" />
</form>
</body>
</html>
