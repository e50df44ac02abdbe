<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Deployment.DashboardExportGrid, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<sd:GridView ID="gvItems" runat="server"><Columns><asp:TemplateField><ItemTemplate><asp:Label ID="lblType" runat="server" /><asp:Label ID="lblName" runat="server" /><asp:Label ID="lblDescription" runat="server" /><asp:ImageButton ID="ibtnDeleteButton" runat="server" /></ItemTemplate></asp:TemplateField></Columns></sd:GridView>
<asp:UpdatePanel ID="updatePanel" runat="server" />
<asp:LinkButton ID="lbtnAddItem" runat="server" />
