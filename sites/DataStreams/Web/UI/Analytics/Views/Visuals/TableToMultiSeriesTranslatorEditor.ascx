<%@ Control Language="C#" Inherits="SelleZo.Sequence.DataStreams.Design.Views.Visuals.TableToMultiSeriesTranslatorEditor, SelleZo.Sequence.DataStreams.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<asp:GridView ID="CategoriesGrid" runat="server"><Columns><asp:TemplateField><ItemTemplate><asp:HiddenField ID="DataRowId" runat="server" /><rad:RadComboBox ID="CategoriesComboBox" runat="server" /></ItemTemplate></asp:TemplateField></Columns></asp:GridView>
<asp:GridView ID="DatasetsGrid" runat="server"><Columns><asp:TemplateField><ItemTemplate><asp:HiddenField ID="DataRowId" runat="server" /><rad:RadComboBox ID="DatasetsComboBox" runat="server" /><rad:RadComboBox ID="AggFunctionsComboBox" runat="server" /><rad:RadComboBox ID="RenderAsComboBox" runat="server" /></ItemTemplate></asp:TemplateField></Columns></asp:GridView>
<asp:Panel ID="CategoriesPanel" runat="server" />
<rad:RadCheckBox ID="UseAggregationCheckbox" runat="server" />
<asp:Panel ID="DatasetsPanel" runat="server" />
<rad:RadButton ID="AddDatasetButton" runat="server" />
