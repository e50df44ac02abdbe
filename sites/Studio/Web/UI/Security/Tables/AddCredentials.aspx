<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Security.Tables.AddCredentials, SelleZo.Sequence.Design" MasterPageFile="~/Web/UI/Tables/TableAddPage.master" %>
<%@ Register TagPrefix="uc" TagName="RunAsEditor" Src="~/Web/UI/Security/RunAsEditor.ascx" %>
<asp:Content ContentPlaceHolderID="titleHolder" runat="server">
<asp:Label ID="lblTableName" runat="server" />
<uc:RunAsEditor ID="CredentialControl" runat="server" />
</asp:Content>
