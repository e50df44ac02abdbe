<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.UpdateWebServiceConsumer, SelleZo.Sequence.Studio" MasterPageFile="~/Tables/TableUpdatePage.Master" %>
<%@ Register TagPrefix="uc" TagName="WsConsumerDisco" Src="~/Web/UI/Web/Services/WsConsumerDisco.ascx" %>
<asp:Content ContentPlaceHolderID="titleHolder" runat="server">
<asp:Label ID="lblTableName" runat="server" />
<uc:WsConsumerDisco ID="WsConsumerDiscoControl" runat="server" />
</asp:Content>
