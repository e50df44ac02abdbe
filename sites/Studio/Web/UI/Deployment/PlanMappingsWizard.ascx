<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Deployment.PlanMappingsWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<rad:RadGrid ID="mappingsGrid" runat="server" />
