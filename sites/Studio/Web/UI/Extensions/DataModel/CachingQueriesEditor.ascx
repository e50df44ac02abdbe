<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Extensions.DataModel.CachingQueriesEditor, SelleZo.Sequence.Extensions.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<rad:RadGrid ID="CachingGrid" runat="server"><MasterTableView><Columns><rad:GridTemplateColumn><ItemTemplate><asp:CheckBox ID="Enable" runat="server" /><asp:Label ID="QueryName" runat="server" /><asp:DropDownList ID="ExpirationMode" runat="server" /><rad:RadNumericTextBox ID="Duration" runat="server" /><asp:CheckBox ID="Parameterizable" runat="server" /><asp:RequiredFieldValidator ID="DurationValidator" runat="server" ControlToValidate="Duration" /></ItemTemplate></rad:GridTemplateColumn></Columns></MasterTableView></rad:RadGrid>
<sd:ValidationSummary ID="ControlValidationSummary" runat="server" />
