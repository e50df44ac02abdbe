<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Messaging.Tables.UpdateMessageTemplate, SelleZo.Sequence.Design" MasterPageFile="~/Web/UI/Tables/TableUpdatePage.master" %>
<%@ Register TagPrefix="uc" TagName="MessageTemplateEditor" Src="~/Web/UI/Messaging/MessageTemplateEditor.ascx" %>
<asp:Content ContentPlaceHolderID="titleHolder" runat="server">
<asp:Label ID="lblTableName" runat="server" />
<uc:MessageTemplateEditor ID="MessageTemplateEditorControl" runat="server" />
</asp:Content>
