<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Deployment.DashboardExportGrid, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<asp:UpdatePanel ID="updatePanel" runat="server" />
<sd:GridView ID="gvItems" runat="server" />
<asp:LinkButton ID="lbtnAddItem" runat="server" />
