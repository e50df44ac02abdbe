<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Deployment.VersionsGridDetailsView, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<rad:RadGrid ID="rgVersions" runat="server"><MasterTableView><Columns><rad:GridTemplateColumn><ItemTemplate><asp:Label ID="lblName" runat="server" /><asp:Label ID="lblComments" runat="server" /><asp:Label ID="lblArchivedBy" runat="server" /><asp:Label ID="lblStoredDate" runat="server" /><asp:LinkButton ID="lbtnDownload" runat="server" /><asp:LinkButton ID="lbtnRestore" runat="server" /><asp:ImageButton ID="ibtnDeleteButton" runat="server" /></ItemTemplate></rad:GridTemplateColumn></Columns></MasterTableView></rad:RadGrid>
<asp:Panel ID="pnlGridView" runat="server" />
<asp:LinkButton ID="lbtnCreatePackage" runat="server" />
