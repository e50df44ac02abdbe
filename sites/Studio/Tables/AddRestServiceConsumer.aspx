<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.AddRestServiceConsumer, SelleZo.Sequence.Studio" MasterPageFile="~/Tables/TableAddPage.Master" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="RestServiceConsumerDetails" Src="~/Web/UI/ServiceModel/RestServiceConsumerDetails.ascx" %>
<asp:Content ContentPlaceHolderID="titleHolder" runat="server">
<asp:Label ID="lblTableName" runat="server" />
<sd:ValidationSummary ID="ValidationSummary1" runat="server" />
<uc:RestServiceConsumerDetails ID="RestDetails" runat="server" />
</asp:Content>
