<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Forms.FormFieldDataSourceList, SelleZo.Sequence.Design" %>
<table>
<tr id="keyMembersRow" runat="server"><td></td></tr>
<tr id="displayMembersRow" runat="server"><td></td></tr>
</table>
<asp:RadioButtonList ID="TableTypeRadioButtonList" runat="server" AutoPostBack="true" OnSelectedIndexChanged="OnRadioButtonListSelectedIndexChanged"><asp:ListItem Text="User tables" Value="1" Selected="True" /><asp:ListItem Text="System tables" Value="2" /><asp:ListItem Text="External tables" Value="3" /></asp:RadioButtonList>
<asp:ListBox ID="UserTablesList" runat="server" />
<asp:ListBox ID="SystemTablesList" runat="server" />
<div id="EmptyPanel" runat="server"></div>
<asp:Label ID="Label2" runat="server" />
<asp:TextBox ID="TableAliasTextBox" runat="server" />
<asp:Button ID="refreshMembersButton" runat="server" />
<asp:RequiredFieldValidator ID="rfvTableAlias" ControlToValidate="TableAliasTextBox" runat="server" />
<input type="text" id="TableIdTextBox" runat="server" />
<asp:DropDownList ID="keyMembersDropDown" runat="server" />
<asp:RequiredFieldValidator ID="rfvKeyName" ControlToValidate="keyMembersDropDown" runat="server" />
<asp:DropDownList ID="displayMembersDropDown" runat="server" />
<asp:RequiredFieldValidator ID="rfvDisplayName" ControlToValidate="displayMembersDropDown" runat="server" />
