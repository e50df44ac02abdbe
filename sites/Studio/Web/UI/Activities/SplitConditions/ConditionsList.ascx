<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Activities.SplitConditions.ConditionsList, SelleZo.Sequence.Design" %>
<asp:GridView ID="ConditionsGridView" OnRowCreated="ConditionsGridViewRowCreated" runat="server"><Columns><asp:TemplateField><ItemTemplate><asp:DropDownList ID="OrderDropDownList" OnSelectedIndexChanged="OnOrderSelectedIndexChanged" runat="server" /><asp:TextBox ID="ExpressionTextBox" runat="server" /><asp:Button ID="EditButton" Text="..." OnClick="OnConditionButtonClick" runat="server" /><asp:DropDownList ID="LinkReferenceDropDownList" OnSelectedIndexChanged="OnLinkReferenceSelectedIndexChanged" runat="server" /><asp:ImageButton ID="DeleteButton" AlternateText="Delete" OnClick="DeleteCondition" runat="server" /></ItemTemplate></asp:TemplateField></Columns></asp:GridView>
<asp:HiddenField ID="ConditionHiddenField" runat="server" />
<asp:Label ID="Label1" runat="server" />
<asp:LinkButton ID="AddConditionButton" runat="server" />
