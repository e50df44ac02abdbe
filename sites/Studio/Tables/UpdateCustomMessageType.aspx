<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.UpdateCustomMessageType, SelleZo.Sequence.Studio" MasterPageFile="~/Tables/TableUpdatePage.Master" %>
<asp:Content ContentPlaceHolderID="titleHolder" runat="server">
<asp:Label ID="lblTitle" runat="server" />
<asp:Label ID="Label1" runat="server" />
<asp:Label ID="lblTableName" runat="server" />
<asp:Label ID="IdLabel" runat="server" />
<asp:TextBox ID="IdTextBox" runat="server" />
<asp:Label ID="NameLabel" runat="server" />
<asp:TextBox ID="NameTextBox" runat="server" />
<asp:CustomValidator ID="CustomValidator1" runat="server" ControlToValidate="NameTextBox" OnServerValidate="OnNameServerValidate" />
<asp:Label ID="IconLabel" runat="server" />
<asp:TextBox ID="IconTextBox" runat="server" />
<asp:Label ID="UrlLabel" runat="server" />
<asp:TextBox ID="UrlTextBox" runat="server" />
</asp:Content>
