<%@ Control Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.KpiRangeEditorForm, SelleZo.Sequence.Analytics.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<rad:RadGrid ID="KpiRangesGrid" runat="server"><MasterTableView><Columns><rad:GridTemplateColumn UniqueName="NameColumn"><ItemTemplate><asp:TextBox ID="KpiRangeNameTextBox" runat="server" /></ItemTemplate></rad:GridTemplateColumn><rad:GridTemplateColumn UniqueName="DescriptionColumn"><ItemTemplate><asp:TextBox ID="DescriptionTextBox" runat="server" /></ItemTemplate></rad:GridTemplateColumn><rad:GridTemplateColumn UniqueName="ColorColumn"><ItemTemplate><rad:RadColorPicker ID="ColorPicker" runat="server" /></ItemTemplate></rad:GridTemplateColumn><rad:GridTemplateColumn UniqueName="DeleteColumn"><ItemTemplate><asp:ImageButton ID="DeleteRangeImageButton" runat="server" /></ItemTemplate></rad:GridTemplateColumn></Columns></MasterTableView></rad:RadGrid>
<asp:Label ID="KpiNameLabel" runat="server" />
<asp:Label ID="DataFieldLabel" runat="server" />
<rad:RadComboBox ID="NumericDataColumnsComboBox" runat="server" />
