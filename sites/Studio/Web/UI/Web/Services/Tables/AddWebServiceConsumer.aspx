<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Web.Services.Tables.AddWebServiceConsumer, SelleZo.Sequence.Design" MasterPageFile="~/Web/UI/Tables/TableAddPage.master" %>
<%@ Register TagPrefix="uc" TagName="WsConsumerDisco" Src="~/Web/UI/Web/Services/WsConsumerDisco.ascx" %>
<asp:Content ContentPlaceHolderID="titleHolder" runat="server">
<asp:Label ID="lblTableName" runat="server" />
<uc:WsConsumerDisco ID="WsConsumerDiscoControl" runat="server" />
</asp:Content>
