<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Common.UserControls.Ribbon, SelleZo.Sequence.Design" %>
<div id="RibbonEnvironment" runat="server"></div>
<div id="RibbonHeader" runat="server"></div>
