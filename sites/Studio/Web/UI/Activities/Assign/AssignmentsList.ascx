<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Activities.Assign.AssignmentsList, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="expressi9" Namespace="SelleZo.Sequence.Design.Web.UI.Expressions" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<sd:GridView ID="AssignmentsGridView" runat="server"><Columns><asp:TemplateField><ItemTemplate><expressi9:ExpressionPickerTextBox ID="AssignmentExpressionPickerTextBox" runat="server" /><expressi9:ExpressionTextBoxValidator ID="AssignmentExpressionTextBoxValidator" runat="server" ControlToValidate="AssignmentExpressionPickerTextBox" /><asp:DropDownList ID="LinkReferenceDropDownList" runat="server" /></ItemTemplate></asp:TemplateField></Columns></sd:GridView>
<asp:CustomValidator ID="UniqueVariableNamecustomValidator" runat="server" />
<asp:LinkButton ID="AddAssignmentButton" runat="server" />
