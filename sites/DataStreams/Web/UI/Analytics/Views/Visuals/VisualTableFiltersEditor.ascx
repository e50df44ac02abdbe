<%@ Control Language="C#" Inherits="SelleZo.Sequence.DataStreams.Design.Views.Visuals.VisualTableFiltersEditor, SelleZo.Sequence.DataStreams.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<rad:RadGrid ID="VisualTableFiltersGrid" runat="server"><MasterTableView><Columns><rad:GridTemplateColumn><ItemTemplate><rad:RadComboBox ID="TableColumnCombo" runat="server" /><rad:RadComboBox ID="OperatorCombo" runat="server" /><asp:TextBox ID="ExpressionParameterValueTextBox" runat="server" /><asp:Button ID="ExpressionParameterValueButton" runat="server" /><asp:TextBox ID="RequestParameterValueTextBox" runat="server" /><rad:RadComboBox ID="ParameterSourceTypeDropdownList" runat="server" /><rad:RadComboBox ID="DashboardFilterParameterValueCombobox" runat="server" /></ItemTemplate></rad:GridTemplateColumn></Columns></MasterTableView></rad:RadGrid>
<asp:UpdatePanel ID="VisualTableFiltersGridUpdatePanel" runat="server" />
<asp:Panel ID="AddFilterPanel" runat="server" />
<rad:RadButton ID="AddFilter" runat="server" />
