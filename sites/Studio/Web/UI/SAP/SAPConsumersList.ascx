<%@ Control Language="C#" Inherits="SelleZo.Sequence.SAPConnector.Design.Web.UI.SAP.SAPConsumersList, SelleZo.Sequence.SAPConnector.Design" %>
<asp:HiddenField ID="NewConsumerHiddenField" runat="server" />
<asp:ListBox ID="ConsumersDropDownList" runat="server" />
<asp:Button ID="AddButton" runat="server" />
<asp:Button ID="EditButton" runat="server" />
<asp:Button ID="RemoveButton" runat="server" />
<asp:Button ID="RefreshButton" runat="server" />
