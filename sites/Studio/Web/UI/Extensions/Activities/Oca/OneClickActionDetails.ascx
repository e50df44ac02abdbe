<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Extensions.Activities.Oca.OneClickActionDetails, SelleZo.Sequence.Extensions.Design" %>
<asp:GridView ID="CommandsGridView" runat="server" OnRowCommand="OnRowCommand"><Columns><asp:TemplateField><ItemTemplate><asp:TextBox ID="NameTextBox" runat="server" /><asp:TextBox ID="AliasTextBox" runat="server" /><asp:TextBox ID="DescriptionTextBox" runat="server" /><asp:Button ID="EditButton" runat="server" /><asp:ImageButton ID="DeleteButton" runat="server" CommandName="Remove" AlternateText="Delete" /></ItemTemplate></asp:TemplateField></Columns></asp:GridView>
<asp:TextBox ID="expirationTextBox" runat="server" />
<asp:RequiredFieldValidator ID="vldexpiration" runat="server" ControlToValidate="expirationTextBox" />
<asp:Label ID="NewLabel" runat="server" />
<asp:LinkButton ID="AddCommandButton" runat="server" />
