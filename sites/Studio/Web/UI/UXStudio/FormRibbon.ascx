<%@ Control Language="C#" Inherits="SelleZo.Sequence.UXStudio.FormRibbon, SelleZo.Sequence.UXStudio" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<div id="RibbonHeader" runat="server"></div>
<div id="RibbonEnvironment" runat="server"></div>
<sd:HelpLinkButton ID="helpLinkButton" runat="server" />
<asp:PlaceHolder ID="MultiViewPlaceHolder" runat="server" />
<asp:DropDownList ID="TemplateViewsDropDownList" runat="server" />
