<%@ Page Language="C#" Inherits="SelleZo.Sequence.Runtime.Web.UI.Pages.Notifications, SelleZo.Sequence.Runtime.Web.UI" %>
<%@ Register TagPrefix="ft" TagName="UserMessagesGridControl" Src="~/_controltemplates/Flowtime/UserMessagesGridControl.ascx" %>
<asp:Content ContentPlaceHolderID="Content" runat="server">
<ft:UserMessagesGridControl ID="UserMessagesGridControl" runat="server" />
</asp:Content>
