<%@ Control Language="C#" Inherits="SelleZo.Sequence.DataStreams.Design.Views.Dashboards.TilesToolbox, SelleZo.Sequence.DataStreams.Design" %>
<asp:UpdatePanel ID="ExistingTileUpdatePanel" runat="server" />
<div id="ExistingTiles" runat="server"></div>
