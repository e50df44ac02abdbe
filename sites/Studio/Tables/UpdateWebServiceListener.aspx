<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.UpdateWebServiceListener, SelleZo.Sequence.Studio" MasterPageFile="~/Tables/TableUpdatePage.Master" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="WsListenerEditor" Src="~/Web/UI/Web/Services/WsListenerEditor.ascx" %>
<asp:Content ContentPlaceHolderID="titleHolder" runat="server">
<asp:Label ID="lblTableName" runat="server" />
<sd:ValidationSummary ID="ValidationSummary1" runat="server" />
<uc:WsListenerEditor ID="WsListenerControl" runat="server" />
</asp:Content>
