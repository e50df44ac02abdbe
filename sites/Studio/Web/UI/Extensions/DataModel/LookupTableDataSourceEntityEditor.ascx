<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Extensions.DataModel.LookupTableDataSourceEntityEditor, SelleZo.Sequence.Extensions.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<asp:ListView ID="DataSourceFieldsListView" runat="server"><LayoutTemplate><asp:PlaceHolder ID="itemPlaceholder" runat="server" /></LayoutTemplate><ItemTemplate><asp:TextBox ID="NameTextBox" runat="server" /><asp:DropDownList ID="TypeDropDownList" runat="server" /><asp:Button ID="AddDataSourceButton" runat="server" /><asp:Image ID="keyIcon" runat="server" /><table><tr id="RegularRow" runat="server"><td></td></tr><tr id="ListRow" runat="server"><td></td></tr><tr id="ListItemsRow" runat="server"><td><asp:ListView ID="ItemsListView" runat="server"><LayoutTemplate><asp:PlaceHolder ID="itemPlaceholder" runat="server" /></LayoutTemplate><ItemTemplate><asp:TextBox ID="ItemNameTextBox" runat="server" /><asp:Image ID="keyIcon" runat="server" /><asp:DropDownList ID="ItemTypeDropDownList" runat="server" /><asp:ImageButton ID="ItemSelectImageButton" runat="server" /><table><tr id="ListItemRow" runat="server"><td></td></tr></table></ItemTemplate></asp:ListView></td></tr></table><asp:ImageButton ID="SelectImageButton" runat="server" /><asp:ImageButton ID="ListSelectImageButton" runat="server" /><asp:TextBox ID="ListNameTextBox" runat="server" /><asp:TextBox ID="TypeTextBox" runat="server" /><asp:ImageButton ID="DeleteImageButton" runat="server" /><asp:ImageButton ID="ListDeleteImageButton" runat="server" /></ItemTemplate></asp:ListView>
<sd:ValidationSummary ID="ControlValidationSummary" runat="server" />
<asp:HiddenField ID="BindingTreeViewX" runat="server" />
<asp:HiddenField ID="BindingTreeViewY" runat="server" />
<asp:HiddenField ID="NewDataSourceHiddenField" runat="server" />
<asp:HiddenField ID="AutoGenerateHiddenField" runat="server" />
<asp:Button ID="NewDataSourceButton" runat="server" />
<asp:LinkButton ID="DataSourceNameLabel" runat="server" />
<div id="DataSourceFieldsListContainer" runat="server"></div>
<asp:LinkButton ID="AddNewFieldLinkButton" runat="server" />
<sd:PropertyGrid ID="PropertyGridControl" runat="server" />
<asp:LinkButton ID="SwitchModeLinkButton" runat="server" />
