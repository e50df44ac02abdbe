<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Data.Tables.AddConnectionString, SelleZo.Sequence.Design" MasterPageFile="~/Web/UI/Tables/TableAddPage.master" %>
<asp:Content ContentPlaceHolderID="titleHolder" runat="server">
<asp:Label ID="lblTableName" runat="server" />
<asp:Label ID="lblName" runat="server" />
<asp:TextBox ID="txtName" runat="server" />
<asp:RequiredFieldValidator ID="NameRequiredFieldValidator" runat="server" />
<asp:RegularExpressionValidator ID="NameSpecialCharacter" runat="server" />
<asp:Label ID="lblProvider" runat="server" />
<asp:TextBox ID="txtProvider" runat="server" />
<asp:RequiredFieldValidator ID="ProviderRequiredFieldValidator" runat="server" />
<asp:Label ID="lblConnectionString" runat="server" />
<asp:TextBox ID="txtConnectionString" runat="server" />
<asp:RequiredFieldValidator ID="ConnectionStringRequiredFieldValidator" runat="server" />
<asp:Button ID="btnTest" runat="server" />
</asp:Content>
