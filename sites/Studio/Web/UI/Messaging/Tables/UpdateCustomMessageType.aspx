<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Messaging.Tables.UpdateCustomMessageType, SelleZo.Sequence.Design" MasterPageFile="~/Web/UI/Tables/TableUpdatePage.master" %>
<asp:Content ContentPlaceHolderID="titleHolder" runat="server">
<asp:Label ID="lblTitle" runat="server" />
<asp:Label ID="Label1" runat="server" />
<asp:Label ID="lblTableName" runat="server" />
<asp:Label ID="NameLabel" runat="server" />
<asp:TextBox ID="NameTextBox" runat="server" />
<asp:RequiredFieldValidator ID="NameRequiredFieldValidator" ControlToValidate="NameTextBox" runat="server" />
<asp:CustomValidator ID="NameCustomValidator" ControlToValidate="NameTextBox" OnServerValidate="OnNameServerValidate" runat="server" />
<asp:RegularExpressionValidator ID="NameSpecialCharacter" ControlToValidate="NameTextBox" runat="server" />
<asp:Label ID="IdLabel" runat="server" />
<asp:TextBox ID="IdTextBox" runat="server" />
<asp:Label ID="IconLabel" runat="server" />
<asp:TextBox ID="IconTextBox" runat="server" />
<asp:Label ID="UrlLabel" runat="server" />
<asp:TextBox ID="UrlTextBox" runat="server" />
</asp:Content>
