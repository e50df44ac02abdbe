<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Obs.ObsDefault, SelleZo.Sequence.Design" MasterPageFile="~/Web/UI/Masters/ObsMaster.master" %>
<asp:Content ContentPlaceHolderID="content" runat="server">
<asp:Label ID="lblDescription" runat="server" />
<asp:HyperLink ID="hlHere" runat="server" />
</asp:Content>
