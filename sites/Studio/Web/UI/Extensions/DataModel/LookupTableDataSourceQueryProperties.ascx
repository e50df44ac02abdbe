<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Extensions.DataModel.LookupTableDataSourceQueryProperties, SelleZo.Sequence.Extensions.Design" %>
<asp:RadioButtonList ID="TableTypeRadioButtonList" runat="server" />
<asp:ListBox ID="GeneralTableListBox" runat="server" />
<asp:ListBox ID="UserTableListBox" runat="server" />
<asp:ListBox ID="ExternalTableListBox" runat="server" />
<asp:CustomValidator ID="cvTableListBox" runat="server" />
<asp:Button ID="AddButton" runat="server" />
<asp:Button ID="EditButton" runat="server" />
<asp:Button ID="ViewButton" runat="server" />
<asp:TextBox ID="SelectedTableTextBox" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="SelectedTableTextBox" />
<asp:TextBox ID="AliasTextBox" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="AliasTextBox" />
<asp:CustomValidator ID="CustomValidator1" runat="server" />
<asp:CustomValidator ID="CustomValidator2" runat="server" />
<asp:TextBox ID="ConnectionStringTextBox" runat="server" />
<asp:Button ID="ConnectionStringButton" runat="server" />
