<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Activities.Data.DataUpdateActivityDetails, SelleZo.Sequence.Design" %>
<asp:TextBox ID="TargetQueryTextBox" runat="server" />
<asp:CustomValidator ID="TargetQueryCustomValidator" runat="server" />
<asp:RequiredFieldValidator ID="TargetQueryRequiredFieldValidator" runat="server" />
<asp:Button ID="TargetQueryExpressionButton" runat="server" />
<asp:GridView ID="AssignmentsGrid" runat="server" />
<asp:LinkButton ID="AddRowButton" runat="server" />
<asp:CustomValidator ID="QueryFieldsEmptyValidator" runat="server" />
