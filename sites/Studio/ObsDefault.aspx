<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.ObsDefault, SelleZo.Sequence.Studio" MasterPageFile="~/ObsMaster.Master" %>
<asp:Content ContentPlaceHolderID="content" runat="server">
<asp:Label ID="lblDescription" runat="server" />
<asp:HyperLink ID="hlHere" runat="server" />
</asp:Content>
