<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.AddEmployeeRole, SelleZo.Sequence.Studio" MasterPageFile="~/Tables/TableAddPage.Master" %>
<asp:Content ContentPlaceHolderID="titleHolder" runat="server">
<asp:Label ID="lblTableName" runat="server" />
<asp:Label ID="lblName" runat="server" />
<asp:TextBox ID="txtName" runat="server" />
<asp:Label ID="lblReq0" runat="server" />
<asp:Label ID="lblRoleDescription" runat="server" />
<asp:TextBox ID="txtRoleDescription" runat="server" />
<asp:Label ID="lblReq1" runat="server" />
<asp:Label ID="lblRemarks" runat="server" />
<asp:TextBox ID="txtRemarks" runat="server" />
<asp:Label ID="lblIsDistinct" runat="server" />
<asp:CheckBox ID="chkIsDistinct" runat="server" />
<asp:Label ID="lblIsSystem" runat="server" />
<asp:CheckBox ID="chkIsSystem" runat="server" />
</asp:Content>
