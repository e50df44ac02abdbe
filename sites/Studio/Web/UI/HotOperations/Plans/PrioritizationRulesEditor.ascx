<%@ Control Language="C#" Inherits="SelleZo.Sequence.HotOperations.Design.Web.UI.Plans.PrioritizationRulesEditor, SelleZo.Sequence.HotOperations.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<asp:UpdatePanel ID="PrioritizationRulesUpdatePanel" runat="server"><ContentTemplate>
<rad:RadListView ID="PrioritizationRulesListView" runat="server"><LayoutTemplate><asp:PlaceHolder ID="itemPlaceholder" runat="server" /><asp:Button ID="InsertNewRuleButton" runat="server" /></LayoutTemplate><ItemTemplate><asp:Literal ID="ConditionLiteral" runat="server" /><asp:Literal ID="PrioritizationLiteral" runat="server" /><asp:TextBox ID="IfConditionTextBox" runat="server" /><rad:RadNumericTextBox ID="PrioritizationValueTextBox" runat="server" /></ItemTemplate></rad:RadListView>
</ContentTemplate></asp:UpdatePanel>
