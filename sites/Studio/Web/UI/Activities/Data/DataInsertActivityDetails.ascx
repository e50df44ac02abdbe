<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Activities.Data.DataInsertActivityDetails, SelleZo.Sequence.Design" %>
<asp:GridView ID="AssignmentsGrid" runat="server"><Columns><asp:TemplateField><ItemTemplate><asp:DropDownList ID="QueryFieldsDropDown" runat="server" /><asp:ImageButton ID="DeleteButton" runat="server" /><asp:TextBox ID="ValueExpressionTextBox" runat="server" /><asp:Button ID="ValueExpressionButton" runat="server" /></ItemTemplate></asp:TemplateField></Columns></asp:GridView>
<asp:UpdatePanel ID="DataInsertActivityDetailsUpdatePanel" runat="server" />
<asp:DropDownList ID="TargetActivityDropDownList" runat="server" />
<asp:DropDownList ID="TargetQueryDropDownList" runat="server" />
<asp:TextBox ID="SourceQueryTextBox" runat="server" />
<asp:Button ID="SourceQueryExpressionButton" runat="server" />
<asp:RequiredFieldValidator ID="SourceQueryRequiredFieldValidator" ControlToValidate="SourceQueryTextBox" runat="server" />
<asp:CustomValidator ID="SourceQueryValidator" runat="server" />
<asp:LinkButton ID="AddRowButton" runat="server" />
<asp:CustomValidator ID="QueryFieldNonEmptyExpressionsValidator" runat="server" />
