<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.AddWCFConsumerService, SelleZo.Sequence.Studio" MasterPageFile="~/Tables/TableAddPage.Master" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="WcfConsumerDisco" Src="~/Web/UI/ServiceModel/WcfConsumerDisco.ascx" %>
<asp:Content ContentPlaceHolderID="titleHolder" runat="server">
<asp:Label ID="lblTableName" runat="server" />
<sd:ValidationSummary ID="ValidationSummary1" runat="server" />
<uc:WcfConsumerDisco ID="WcfConsumerDiscoControl" runat="server" />
</asp:Content>
