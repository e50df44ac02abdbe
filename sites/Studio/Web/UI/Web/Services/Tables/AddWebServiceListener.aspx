<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Web.Services.Tables.AddWebServiceListener, SelleZo.Sequence.Design" MasterPageFile="~/Web/UI/Tables/TableAddPage.master" %>
<%@ Register TagPrefix="uc" TagName="WsListenerEditor" Src="~/Web/UI/Web/Services/WsListenerEditor.ascx" %>
<asp:Content ContentPlaceHolderID="titleHolder" runat="server">
<asp:Label ID="lblTableName" runat="server" />
<uc:WsListenerEditor ID="WsListenerControl" runat="server" />
</asp:Content>
