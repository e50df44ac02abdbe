<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Deployment.VersionManagementControl, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<rad:RadGrid ID="rgVersions" runat="server" />
<asp:Panel ID="pnlGridView" runat="server" />
<asp:Label ID="lblTitle" runat="server" />
<asp:Label ID="lblElementName" runat="server" />
<asp:Label ID="lblElementType" runat="server" />
<asp:Label ID="lblDescription" runat="server" />
<rad:RadButton ID="lbtnCreatePackage" runat="server" />
