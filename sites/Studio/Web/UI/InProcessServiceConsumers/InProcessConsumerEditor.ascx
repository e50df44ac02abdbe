<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.InProcessServiceConsumers.InProcessConsumerEditor, SelleZo.Sequence.Design" %>
<asp:HiddenField ID="NewInProcessConsumerHiddenField" runat="server" />
<asp:TextBox ID="NameTextBox" runat="server" />
<asp:Button ID="RefreshButton" runat="server" />
<asp:ListBox ID="InProcessListenersDropDownList" runat="server" />
