<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Activities.Sp.StoredProcedureActivityDefinition, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="expressi9" Namespace="SelleZo.Sequence.Design.Web.UI.Expressions" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<sf:Grid ID="ParametersGrid" OnItemCreated="ParametersGrid_ItemCreated" OnItemDataBound="ParametersGrid_ItemDataBound" runat="server"><MasterTableView><Columns><rad:GridTemplateColumn><ItemTemplate><asp:Label ID="NameLabel" runat="server" /><asp:Label ID="TypeLabel" runat="server" /><asp:Label ID="SizeLabel" runat="server" /><expressi9:ExpressionPickerTextBox ID="ParameterExpressionTextbox" runat="server" /></ItemTemplate></rad:GridTemplateColumn></Columns></MasterTableView></sf:Grid>
<sf:TextBox ID="ConnectionStringTextBox" AutoPostBack="true" OnTextChanged="ConnectionStringTextBox_TextChanged" runat="server" />
<sf:Button ID="ConnectionStringButton" runat="server" />
<asp:Label ID="lblSelectStoredProcedure" runat="server" />
<asp:ListBox ID="lstStoredProcedures" AutoPostBack="true" OnSelectedIndexChanged="lstStoredProcedures_SelectedIndexChanged" runat="server" />
<asp:Label ID="lblParameters" runat="server" />
