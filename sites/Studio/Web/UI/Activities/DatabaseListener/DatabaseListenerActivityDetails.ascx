<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Activities.DatabaseListener.DatabaseListenerActivityDetails, SelleZo.Sequence.Design" %>
<asp:TextBox ID="ConnectionStringTextBox" runat="server" />
<asp:Button ID="ConnectionStringButton" runat="server" />
<asp:TextBox ID="QueryTextBox" runat="server" />
<asp:TextBox ID="KeyFieldTextBox" runat="server" />
<asp:TextBox ID="KeyValueTextBox" runat="server" />
<asp:Button ID="KeyValueButton" runat="server" />
<asp:CheckBox ID="BlockingCheckBox" runat="server" />
<asp:CheckBox ID="MessageCheckBox" runat="server" />
<asp:Button ID="OpenMessageButton" runat="server" />
