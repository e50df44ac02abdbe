<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.ServiceModel.Tables.UpdateRestServiceConsumer, SelleZo.Sequence.Design" MasterPageFile="~/Web/UI/Tables/TableUpdatePage.master" %>
<%@ Register TagPrefix="uc" TagName="RestServiceConsumerDetails" Src="~/Web/UI/ServiceModel/RestServiceConsumerDetails.ascx" %>
<asp:Content ContentPlaceHolderID="titleHolder" runat="server">
<asp:Label ID="lblTableName" runat="server" />
<uc:RestServiceConsumerDetails ID="RestDetails" runat="server" />
</asp:Content>
