<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Tables.UpdateSmtpConnection, SelleZo.Sequence.Net.Email.Design" MasterPageFile="~/Web/UI/Tables/TableUpdatePage.master" %>
<%@ Register TagPrefix="uc" TagName="SmtpConnectionEditor" Src="~/Web/UI/Net/Email/SmtpConnectionEditor.ascx" %>
<asp:Content ContentPlaceHolderID="titleHolder" runat="server">
<asp:Label ID="lblTableName" runat="server" />
<uc:SmtpConnectionEditor ID="SmtpConnectionEditorControl" runat="server" />
</asp:Content>
