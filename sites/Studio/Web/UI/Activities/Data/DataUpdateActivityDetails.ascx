<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Activities.Data.DataUpdateActivityDetails, SelleZo.Sequence.Design" %>
<asp:GridView ID="AssignmentsGrid" runat="server"><Columns><asp:TemplateField><ItemTemplate><asp:DropDownList ID="QueryFieldsDropDown" runat="server" /><asp:TextBox ID="ValueExpressionTextBox" runat="server" /><asp:Button ID="ValueExpressionButton" runat="server" /></ItemTemplate></asp:TemplateField></Columns></asp:GridView>
<asp:TextBox ID="TargetQueryTextBox" runat="server" />
<asp:CustomValidator ID="TargetQueryCustomValidator" runat="server" />
<asp:RequiredFieldValidator ID="TargetQueryRequiredFieldValidator" ControlToValidate="TargetQueryTextBox" runat="server" />
<asp:Button ID="TargetQueryExpressionButton" runat="server" />
<asp:LinkButton ID="AddRowButton" runat="server" />
<asp:CustomValidator ID="QueryFieldsEmptyValidator" runat="server" />
