<%@ Control Language="C#" Inherits="SelleZo.Sequence.Flowtime.Controls.CategoriesControl, SelleZo.Sequence.Flowtime.Controls" %>
<asp:Panel ID="CategoriesPanel" runat="server" />
