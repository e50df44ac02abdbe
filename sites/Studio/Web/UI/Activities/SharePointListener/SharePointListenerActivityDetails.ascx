<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Activities.SharePointListener.SharePointListenerActivityDetails, SelleZo.Sequence.Design" %>
<asp:HiddenField ID="SharePointListenerConnectionDataHiddenField" runat="server" />
<asp:GridView ID="SPSConnectionsGridView" runat="server" />
<asp:LinkButton ID="AddConnectionButton" runat="server" />
<asp:CheckBox ID="BlockingCheckBox" runat="server" />
<asp:CheckBox ID="MessageCheckBox" runat="server" />
<asp:Button ID="OpenMessageButton" runat="server" />
