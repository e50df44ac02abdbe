<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Obs.UserPicker, SelleZo.Sequence.Design" %>
<table>
<tr><td id="listUserCell" runat="server"></td></tr>
</table>
<asp:TextBox ID="textBoxUser" runat="server" />
<asp:ListBox ID="listBoxUser" runat="server" />
