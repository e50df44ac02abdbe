<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Deployment.AddDashboardDeploymentItem, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<asp:Label ID="lblItemType" runat="server" />
<asp:DropDownList ID="cmbItemTypes" runat="server" />
<asp:UpdatePanel ID="updatePanel" runat="server" />
<asp:Panel ID="panelGrid" runat="server" />
<sd:GridView ID="gvItems" runat="server" />
<asp:Panel ID="panelStoredProcedure" runat="server" />
<sd:ValidationSummary ID="validationSummary" runat="server" />
<asp:TextBox ID="txtStoredProcedure" runat="server" />
<asp:RequiredFieldValidator ID="rfvStoredProcedure" runat="server" />
<asp:CustomValidator ID="cvalStoredProcedure" runat="server" />
<asp:CheckBox ID="chkIncludeDependencies" runat="server" />
