<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Activities.SplitConditions.ConditionsList, SelleZo.Sequence.Design" %>
<asp:GridView ID="ConditionsGridView" runat="server"><Columns><asp:TemplateField><ItemTemplate><asp:TextBox ID="ExpressionTextBox" runat="server" /><asp:Button ID="EditButton" runat="server" /><asp:DropDownList ID="LinkReferenceDropDownList" runat="server" /></ItemTemplate></asp:TemplateField></Columns></asp:GridView>
<asp:HiddenField ID="ConditionHiddenField" runat="server" />
<asp:Label ID="Label1" runat="server" />
<asp:LinkButton ID="AddConditionButton" runat="server" />
