<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.AddAccessControlRole, SelleZo.Sequence.Studio" MasterPageFile="~/Tables/TableAddPage.Master" %>
<%@ Register TagPrefix="st" Namespace="SelleZo.Sequence.Studio.Controls" Assembly="SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="uc" TagName="AccessControlRole" Src="~/Tables/AccessControlRole.ascx" %>
<asp:Content ContentPlaceHolderID="titleHolder" runat="server">
<asp:Label ID="lblTableName" runat="server" />
<st:HelpLinkButton ID="helpLinkButton" runat="server" />
<uc:AccessControlRole ID="AccessControlRole" runat="server" />
</asp:Content>
