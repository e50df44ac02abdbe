<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Activities.SplitConditions.ConditionsList, SelleZo.Sequence.Design" %>
<asp:HiddenField ID="ConditionHiddenField" runat="server" />
<asp:GridView ID="ConditionsGridView" runat="server" />
<asp:Label ID="Label1" runat="server" />
<asp:LinkButton ID="AddConditionButton" runat="server" />
