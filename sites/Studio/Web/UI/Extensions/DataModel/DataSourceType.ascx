<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Extensions.DataModel.DataSourceType, SelleZo.Sequence.Extensions.Design" %>
<asp:DataList ID="TilesDataList" runat="server" OnItemDataBound="OnTilesDataListItemDataBound"><ItemTemplate><asp:Image ID="TileImage" runat="server" /><asp:Label ID="TileLabel" runat="server" /><asp:HiddenField ID="TypeHiddenField" runat="server" /></ItemTemplate></asp:DataList>
<asp:HiddenField ID="DataSourceTypeHiddenField" runat="server" />
