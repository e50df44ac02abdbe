<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.ServiceModel.Tables.UpdateWCFConsumerService, SelleZo.Sequence.Design" MasterPageFile="~/Web/UI/Tables/TableUpdatePage.master" %>
<%@ Register TagPrefix="uc" TagName="WcfConsumerDisco" Src="~/Web/UI/ServiceModel/WcfConsumerDisco.ascx" %>
<asp:Content ContentPlaceHolderID="titleHolder" runat="server">
<asp:Label ID="lblTableName" runat="server" />
<uc:WcfConsumerDisco ID="WcfConsumerDiscoControl" runat="server" />
</asp:Content>
