<%@ Control Language="C#" Inherits="SelleZo.Sequence.AppStudio.WorkflowRibbon, SelleZo.Sequence.AppStudio" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<div id="RibbonHeader" runat="server"></div>
<div id="RibbonEnvironment" runat="server"></div>
<asp:Image ID="ScrollLeftImage" runat="server" />
<asp:Image ID="ScrollRightImage" runat="server" />
<sd:HelpLinkButton ID="helpLinkButton" runat="server" />
<div id="OrganizationAuthorizationModeRibbonButton" runat="server"></div>
<div id="RoleBasedAuthorizationModeRibbonButton" runat="server"></div>
