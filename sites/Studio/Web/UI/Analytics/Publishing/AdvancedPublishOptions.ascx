<%@ Control Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.Publishing.AdvancedPublishOptions, SelleZo.Sequence.Analytics.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<rad:RadTreeView ID="rtvAdvancedPublishOptions" runat="server" />
