<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Obs.GroupWorkflowPermission, SelleZo.Sequence.Design" MasterPageFile="~/Web/UI/Masters/ObsMaster.master" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<asp:Content ContentPlaceHolderID="content" runat="server">
<rad:RadGrid ID="GroupPermissionsGrid" runat="server" />
<rad:RadButton ID="CloseButton" runat="server" />
</asp:Content>
