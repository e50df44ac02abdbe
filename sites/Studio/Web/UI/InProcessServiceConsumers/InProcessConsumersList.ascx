<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.InProcessServiceConsumers.InProcessConsumersList, SelleZo.Sequence.Design" %>
<asp:HiddenField ID="NewInProcessConsumerHiddenField" runat="server" />
<asp:ListBox ID="InProcessConsumersDropDownList" runat="server" />
<asp:Button ID="AddButton" runat="server" />
<asp:Button ID="EditButton" runat="server" />
<asp:Button ID="RemoveButton" runat="server" />
<asp:Button ID="RefreshButton" runat="server" />
