<%@ Control Language="C#" Inherits="SelleZo.Sequence.DebuggerVisualizers.Web.UI.QuickWatchRibbon, SelleZo.Sequence.DebuggerVisualizers.Web" %>
<div id="RibbonHeader" runat="server"></div>
<div id="RibbonEnvironment" runat="server"></div>
