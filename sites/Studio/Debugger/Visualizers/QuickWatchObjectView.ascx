<%@ Control Language="C#" Inherits="SelleZo.Sequence.DebuggerVisualizers.Web.UI.QuickWatchObjectView, SelleZo.Sequence.DebuggerVisualizers.Web" %>
<%@ Register TagPrefix="controls10" Namespace="SelleZo.Sequence.DebuggerVisualizers.Web.UI.Controls" Assembly="SelleZo.Sequence.DebuggerVisualizers.Web" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<asp:TextBox ID="__EXPRESSIONVALUE" runat="server" />
<asp:Button ID="EvaluateButton" runat="server" />
<asp:Button ID="ValidateButton" runat="server" />
<rad:RadTreeList ID="ObjectViewTreeList" runat="server"><Columns><rad:TreeListTemplateColumn><ItemTemplate><controls10:QuickWatchObjectViewValueControl ID="ValueControl" runat="server" /></ItemTemplate></rad:TreeListTemplateColumn></Columns></rad:RadTreeList>
<controls10:QuickWatchObjectViewMessageControl ID="MessageControl" runat="server" />
<rad:RadContextMenu ID="RadContextMenu1" runat="server" />
