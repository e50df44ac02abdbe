<%@ Control Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.Editors.DataColumnsExpressionTree, SelleZo.Sequence.Analytics.Design" %>
<%@ Register TagPrefix="expr" Namespace="SelleZo.Sequence.Design.Web.UI.Expressions" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<asp:UpdatePanel ID="ExpressionTreeUpdatePanel" runat="server" />
<rad:RadComboBox ID="WorkflowComboBox" runat="server" DataTextField="Name" DataValueField="Id" AutoPostBack="true" OnSelectedIndexChanged="OnWorkflowComboBoxSelectedIndexChanged" />
<expr:ExpressionTreeView ID="ExpressionTreeView" runat="server" OnPopulating="OnExpressionTreeViewPopulating" OnRetrieveRuntime="OnExpressionTreeViewRetrieveRuntime" />
<asp:HiddenField ID="ExpressionSelectedField" runat="server" />
