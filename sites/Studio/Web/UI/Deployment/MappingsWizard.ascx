<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Deployment.MappingsWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<asp:Label ID="lblDescription" runat="server" />
<rad:RadGrid ID="mappingsGrid" runat="server" />
