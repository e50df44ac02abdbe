<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Security.RunAsList, SelleZo.Sequence.Design" %>
<asp:ListView ID="typeListView" runat="server" OnItemDataBound="OnTypeItemDataBound" OnItemCommand="OnTypeItemCommand"><LayoutTemplate><asp:PlaceHolder ID="itemPlaceholder" runat="server" /></LayoutTemplate><ItemTemplate><asp:LinkButton ID="typeListBoxItem" runat="server" CommandName="AddToList" /></ItemTemplate></asp:ListView>
<asp:HiddenField ID="NewRunAsHiddenField" runat="server" />
<asp:ListBox ID="RunAsListDropDownList" runat="server" AutoPostBack="true" OnSelectedIndexChanged="OnRunAsListDropDownListSelectedIndexChanged" />
<asp:Button ID="AddButton" runat="server" />
<asp:Button ID="EditButton" runat="server" />
<asp:Button ID="RemoveButton" runat="server" />
