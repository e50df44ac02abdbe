<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.AddCredentials, SelleZo.Sequence.Studio" MasterPageFile="~/Tables/TableAddPage.Master" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="RunAsEditor" Src="~/Web/UI/Security/RunAsEditor.ascx" %>
<asp:Content ContentPlaceHolderID="titleHolder" runat="server">
<asp:Label ID="lblTableName" runat="server" />
<sd:ValidationSummary ID="ValidationSummary1" runat="server" />
<uc:RunAsEditor ID="CredentialControl" runat="server" />
</asp:Content>
