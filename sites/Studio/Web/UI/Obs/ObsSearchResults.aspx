<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Obs.ObsSearchResults, SelleZo.Sequence.Design" MasterPageFile="~/Web/UI/Masters/ObsMaster.master" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<asp:Content ContentPlaceHolderID="content" runat="server">
<sf:Grid ID="SearchResultsGrid" runat="server"><MasterTableView><Columns><rad:GridTemplateColumn><ItemTemplate><asp:Label ID="lblNoRecords" runat="server" /><asp:LinkButton ID="lbtnGoToGroup" runat="server" /></ItemTemplate></rad:GridTemplateColumn></Columns></MasterTableView></sf:Grid>
<asp:ObjectDataSource ID="dataSource" runat="server" />
</asp:Content>
