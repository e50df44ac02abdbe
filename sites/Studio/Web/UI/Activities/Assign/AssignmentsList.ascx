<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Activities.Assign.AssignmentsList, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<sd:GridView ID="AssignmentsGridView" runat="server" />
<asp:CustomValidator ID="UniqueVariableNamecustomValidator" runat="server" />
<asp:LinkButton ID="AddAssignmentButton" runat="server" />
