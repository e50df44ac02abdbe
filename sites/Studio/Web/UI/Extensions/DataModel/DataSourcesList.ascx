<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Extensions.DataModel.DataSourcesList, SelleZo.Sequence.Extensions.Design" %>
<table id="DataSourcesListTable" runat="server"></table>
<asp:ListView ID="typeListView" runat="server" OnItemDataBound="OnTypeItemDataBound"><LayoutTemplate><asp:PlaceHolder ID="itemPlaceholder" runat="server" /></LayoutTemplate><ItemTemplate><asp:LinkButton ID="typeListBoxItem" runat="server" /></ItemTemplate></asp:ListView>
<asp:UpdatePanel ID="DataSourceUpdatePanel" runat="server" />
<asp:HiddenField ID="RemoveDataSourceHiddenField" runat="server" />
<asp:HiddenField ID="SelectedDataSourceHiddenField" runat="server" />
<asp:Button ID="AddButton" runat="server" />
<asp:Button ID="EditButton" runat="server" />
<asp:Button ID="RemoveButton" runat="server" />
<asp:Button ID="ReloadButton" runat="server" />
