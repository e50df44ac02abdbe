<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Data.Tables.AddConnectionString, SelleZo.Sequence.Design" MasterPageFile="~/Web/UI/Tables/TableAddPage.master" %>
<asp:Content ContentPlaceHolderID="titleHolder" runat="server">
<asp:Label ID="lblTableName" runat="server" />
<asp:Label ID="lblName" runat="server" />
<asp:TextBox ID="txtName" runat="server" />
<asp:RequiredFieldValidator ID="NameRequiredFieldValidator" ControlToValidate="txtName" runat="server" />
<asp:RegularExpressionValidator ID="NameSpecialCharacter" ControlToValidate="txtName" runat="server" />
<asp:Label ID="lblProvider" runat="server" />
<asp:TextBox ID="txtProvider" runat="server" />
<asp:RequiredFieldValidator ID="ProviderRequiredFieldValidator" ControlToValidate="txtProvider" runat="server" />
<asp:Label ID="lblConnectionString" runat="server" />
<asp:TextBox ID="txtConnectionString" runat="server" />
<asp:RequiredFieldValidator ID="ConnectionStringRequiredFieldValidator" ControlToValidate="txtConnectionString" runat="server" />
<asp:Button ID="btnTest" runat="server" Text="Test connection" CausesValidation="false" OnClick="btnTest_Click" />
</asp:Content>
