<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Security.AddAccessControlRole, SelleZo.Sequence.Design" MasterPageFile="~/Web/UI/Tables/TableAddPage.master" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="AccessControlRole" Src="~/Web/UI/Security/Controls/AccessControlRole.ascx" %>
<asp:Content ContentPlaceHolderID="titleHolder" runat="server">
<asp:Label ID="lblTableName" runat="server" />
<sd:HelpLinkButton ID="helpLinkButton" runat="server" />
<uc:AccessControlRole ID="AccessControlRole" runat="server" />
</asp:Content>
