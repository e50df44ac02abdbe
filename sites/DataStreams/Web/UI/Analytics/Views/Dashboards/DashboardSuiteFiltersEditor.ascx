<%@ Control Language="C#" Inherits="SelleZo.Sequence.DataStreams.Design.Views.Dashboards.DashboardSuiteFiltersEditor, SelleZo.Sequence.DataStreams.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<rad:RadGrid ID="FiltersGrid" runat="server" OnNeedDataSource="OnFiltersGridNeedDataSource" OnItemDataBound="OnFiltersGridItemDataBound"><MasterTableView><Columns>
<rad:GridTemplateColumn UniqueName="OrderColumn"><ItemTemplate><asp:Label ID="OrderLabel" runat="server" /></ItemTemplate></rad:GridTemplateColumn>
<rad:GridTemplateColumn UniqueName="TypeColumn"><ItemTemplate><asp:Label ID="TypeLabel" runat="server" /></ItemTemplate></rad:GridTemplateColumn>
<rad:GridTemplateColumn UniqueName="NameColumn"><ItemTemplate><rad:RadTextBox ID="NameTextBox" runat="server" /><asp:RequiredFieldValidator ID="NameValidator" runat="server" ControlToValidate="NameTextBox" /></ItemTemplate></rad:GridTemplateColumn>
<rad:GridTemplateColumn UniqueName="LabelColumn"><ItemTemplate><rad:RadTextBox ID="AliasTextBox" runat="server" /><asp:RequiredFieldValidator ID="LabelValidator" runat="server" ControlToValidate="AliasTextBox" /></ItemTemplate></rad:GridTemplateColumn>
<rad:GridTemplateColumn UniqueName="FilterWidthColumn"><ItemTemplate><rad:RadNumericTextBox ID="FilterWidthTextBox" runat="server" /></ItemTemplate></rad:GridTemplateColumn>
<rad:GridTemplateColumn UniqueName="PropertiesColumn"><ItemTemplate><asp:HiddenField ID="PropertiesObjectHiddenField" runat="server" OnValueChanged="OnPropertiesObjectValueChanged" /><asp:Button ID="PropertiesButton" runat="server" /></ItemTemplate></rad:GridTemplateColumn>
</Columns></MasterTableView></rad:RadGrid>
<asp:ListView ID="FilterTypeListView" runat="server" OnItemDataBound="OnFilterTypeItemDataBound"><LayoutTemplate><asp:PlaceHolder ID="itemPlaceholder" runat="server" /></LayoutTemplate><ItemTemplate><asp:LinkButton ID="FilterTypeListBoxItem" runat="server" OnClick="OnFilterTypeListBoxItemClick" /><asp:HiddenField ID="FilterTypeListBoxItemDescription" runat="server" /></ItemTemplate></asp:ListView>
<asp:Label ID="FiltersDescription" runat="server" />
<asp:CustomValidator ID="UniqueFilterValidator" runat="server" OnServerValidate="OnUniqueFilterValidatorServerValidate" />
<asp:Button ID="UpButton" runat="server" />
<asp:Button ID="DownButton" runat="server" />
<asp:Button ID="DeleteButton" runat="server" />
<asp:Button ID="AddButton" runat="server" />
