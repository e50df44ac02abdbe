<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Tables.AddEmailTemplate, SelleZo.Sequence.Net.Email.Design" MasterPageFile="~/Web/UI/Tables/TableAddPage.master" %>
<%@ Register TagPrefix="uc" TagName="EmailTemplateEditor" Src="~/Web/UI/Net/Email/EmailTemplateEditor.ascx" %>
<asp:Content ContentPlaceHolderID="titleHolder" runat="server">
<asp:Label ID="lblTableName" runat="server" />
<uc:EmailTemplateEditor ID="EmailTemplateEditorControl" runat="server" />
</asp:Content>
