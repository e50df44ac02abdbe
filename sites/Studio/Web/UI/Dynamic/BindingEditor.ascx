<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Dynamic.BindingEditor, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="dynamic13" Namespace="SelleZo.Sequence.Design.Web.UI.Dynamic" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="expressi9" Namespace="SelleZo.Sequence.Design.Web.UI.Expressions" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<div id="StylesConstrol" runat="server"></div>
<asp:HiddenField ID="BindingTreeViewX" runat="server" />
<asp:HiddenField ID="BindingTreeViewY" runat="server" />
<asp:Panel ID="BindingTreeViewContainer" runat="server" />
<dynamic13:BindingTreeView ID="BindingTreeView" runat="server" />
<sd:PropertyGrid ID="BindingProperties" runat="server" />
<asp:PlaceHolder ID="ExpressionTreeViewContainer" runat="server" />
<expressi9:ExpressionTreeView ID="ExpressionTreeView" runat="server" />
<asp:Button ID="RefreshButton" runat="server" />
