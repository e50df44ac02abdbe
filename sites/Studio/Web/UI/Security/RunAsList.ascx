<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Security.RunAsList, SelleZo.Sequence.Design" %>
<asp:HiddenField ID="NewRunAsHiddenField" runat="server" />
<asp:ListBox ID="RunAsListDropDownList" runat="server" />
<asp:Button ID="AddButton" runat="server" />
<asp:ListView ID="typeListView" runat="server" />
<asp:Button ID="EditButton" runat="server" />
<asp:Button ID="RemoveButton" runat="server" />
