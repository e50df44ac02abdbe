<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Security.RunAsList, SelleZo.Sequence.Design" %>
<asp:ListView ID="typeListView" runat="server"><LayoutTemplate><asp:PlaceHolder ID="itemPlaceholder" runat="server" /></LayoutTemplate><ItemTemplate><asp:LinkButton ID="typeListBoxItem" runat="server" /></ItemTemplate></asp:ListView>
<asp:HiddenField ID="NewRunAsHiddenField" runat="server" />
<asp:ListBox ID="RunAsListDropDownList" runat="server" />
<asp:Button ID="AddButton" runat="server" />
<asp:Button ID="EditButton" runat="server" />
<asp:Button ID="RemoveButton" runat="server" />
