<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Deployment.AddDashboardDeploymentItem, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<sd:GridView ID="gvItems" runat="server"><Columns><asp:TemplateField><ItemTemplate><asp:CheckBox ID="chkSelectAll" runat="server" /><asp:CheckBox ID="chkExport" runat="server" /><asp:Label ID="lblName" runat="server" /><asp:Label ID="lblDescription" runat="server" /></ItemTemplate></asp:TemplateField></Columns></sd:GridView>
<asp:Label ID="lblItemType" runat="server" />
<asp:DropDownList ID="cmbItemTypes" runat="server" />
<asp:UpdatePanel ID="updatePanel" runat="server" />
<asp:Panel ID="panelGrid" runat="server" />
<asp:Panel ID="panelStoredProcedure" runat="server" />
<sd:ValidationSummary ID="validationSummary" runat="server" />
<asp:TextBox ID="txtStoredProcedure" runat="server" />
<asp:RequiredFieldValidator ID="rfvStoredProcedure" ControlToValidate="txtStoredProcedure" runat="server" />
<asp:CustomValidator ID="cvalStoredProcedure" runat="server" />
<asp:CheckBox ID="chkIncludeDependencies" runat="server" />
