<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Extensions.Activities.Oca.OneClickCommandDetails, SelleZo.Sequence.Extensions.Design" %>
<asp:GridView ID="AssignmentsGridView" runat="server"><Columns><asp:TemplateField><ItemTemplate><asp:DropDownList ID="FieldsDropDown" runat="server" /><asp:TextBox ID="ValueTextBox" runat="server" /><asp:Button ID="EditButton" runat="server" /></ItemTemplate></asp:TemplateField></Columns></asp:GridView>
<asp:TextBox ID="NameTextBox" runat="server" />
<asp:CustomValidator ID="NameCustomValidator" runat="server" />
<asp:TextBox ID="AliasTextBox" runat="server" />
<asp:TextBox ID="DescriptionTextBox" runat="server" />
<asp:HiddenField ID="AssignmentHiddenField" runat="server" />
<asp:CustomValidator ID="AssigmentTypeCustomValidator" runat="server" />
<asp:CustomValidator ID="UniqueFieldsNameCustomValidator" runat="server" />
<asp:Label ID="Label1" runat="server" />
<asp:LinkButton ID="AddAssignmentButton" runat="server" />
