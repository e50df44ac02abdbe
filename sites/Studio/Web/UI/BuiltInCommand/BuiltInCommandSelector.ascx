<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.BuiltInCommand.BuiltInCommandSelector, SelleZo.Sequence.Design" %>
<asp:Label ID="CommandCategoryLabel" runat="server" />
<asp:DropDownList ID="CommandCategoriesDropDownList" runat="server" />
<asp:UpdatePanel ID="CommandsListUpdatePanel" runat="server" />
<asp:Label ID="CommandsLabel" runat="server" />
<asp:ListBox ID="CommandsListBox" runat="server" />
<asp:RequiredFieldValidator ID="CommandRequiredValidator" ControlToValidate="CommandsListBox" runat="server" />
<asp:Label ID="CommandNameHeaderLabel" runat="server" />
<asp:Label ID="CommandNameLabel" runat="server" />
<asp:Label ID="CommandDescriptionHeaderLabel" runat="server" />
<asp:Label ID="CommandDescriptionLabel" runat="server" />
