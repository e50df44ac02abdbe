<%@ Control Language="C#" Inherits="SelleZo.Sequence.Net.Email.Design.Web.UI.SmtpConnectionsList, SelleZo.Sequence.Net.Email.Design" %>
<asp:HiddenField ID="NewConnectionHiddenField" runat="server" />
<asp:ListBox ID="ConnectionsDropDownList" runat="server" />
<asp:Button ID="AddButton" runat="server" />
<asp:Button ID="EditButton" runat="server" />
<asp:Button ID="RemoveButton" runat="server" />
<asp:Button ID="RefreshButton" runat="server" />
