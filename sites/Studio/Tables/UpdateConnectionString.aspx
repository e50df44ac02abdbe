<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.UpdateConnectionString, SelleZo.Sequence.Studio" MasterPageFile="~/Tables/TableUpdatePage.Master" %>
<asp:Content ContentPlaceHolderID="titleHolder" runat="server">
<asp:Label ID="lblTableName" runat="server" />
<asp:Label ID="lblName" runat="server" />
<asp:TextBox ID="txtName" runat="server" />
<asp:Label ID="lblReq1" runat="server" />
<asp:Label ID="lblProvider" runat="server" />
<asp:TextBox ID="txtProvider" runat="server" />
<asp:Label ID="lblReq2" runat="server" />
<asp:Label ID="lblConnectionString" runat="server" />
<asp:TextBox ID="txtConnectionString" runat="server" />
<asp:Label ID="lblReq3" runat="server" />
<asp:Button ID="btnTest" runat="server" OnClick="btnTest_Click" />
</asp:Content>
