<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Activities.SharePointListener.SharePointListenerActivityDetails, SelleZo.Sequence.Design" %>
<asp:GridView ID="SPSConnectionsGridView" OnRowCreated="SPSConnectionsGridViewRowCreated" runat="server"><Columns><asp:TemplateField><ItemTemplate><asp:Label ID="EventsLabel" runat="server" /><asp:Button ID="EditButton" runat="server" /><asp:ImageButton ID="DeleteButton" AlternateText="Delete" OnClick="DeleteConnection" runat="server" /></ItemTemplate></asp:TemplateField></Columns></asp:GridView>
<asp:HiddenField ID="SharePointListenerConnectionDataHiddenField" runat="server" />
<asp:LinkButton ID="AddConnectionButton" runat="server" />
<asp:CheckBox ID="BlockingCheckBox" runat="server" />
<asp:CheckBox ID="MessageCheckBox" runat="server" />
<asp:Button ID="OpenMessageButton" runat="server" />
