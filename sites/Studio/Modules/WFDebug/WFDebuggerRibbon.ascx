<%@ Control Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WFDebug.WFDebuggerRibbon, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<div id="RibbonHeader" runat="server"></div>
<div id="RibbonEnvironment" runat="server"></div>
<sd:HelpLinkButton ID="helpLinkButton" runat="server" />
