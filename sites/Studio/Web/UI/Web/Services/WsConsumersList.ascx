<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Web.Services.WsConsumersList, SelleZo.Sequence.Design" %>
<asp:HiddenField ID="NewWsConsumerHiddenField" runat="server" />
<asp:ListBox ID="WsConsumersDropDownList" runat="server" />
<asp:Button ID="AddButton" runat="server" />
<asp:Button ID="EditButton" runat="server" />
<asp:Button ID="RemoveButton" runat="server" />
<asp:Button ID="RefreshButton" runat="server" />
