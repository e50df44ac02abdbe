<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Extensions.DataModel.EntityQueryList, SelleZo.Sequence.Extensions.Design" %>
<asp:Panel ID="Wrapper" runat="server" />
<asp:Label ID="SearchQueryLabel" runat="server" />
<asp:TextBox ID="SearchQueryTextBox" runat="server" OnTextChanged="SearchQueryTextBoxTextChanged" />
<asp:UpdatePanel ID="EntityQueryListUpdatePanel" runat="server" UpdateMode="Conditional" />
<asp:ListBox ID="QueryListBox" runat="server" />
<asp:RequiredFieldValidator ID="QueryListBoxRequiredValidator" runat="server" ControlToValidate="QueryListBox" />
