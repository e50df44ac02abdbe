<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Deployment.VersionsGridDetailsView, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<asp:Panel ID="pnlGridView" runat="server" />
<rad:RadGrid ID="rgVersions" runat="server" />
<asp:LinkButton ID="lbtnCreatePackage" runat="server" />
