<%@ Page Language="C#" Inherits="SelleZo.Sequence.Runtime.Web.UI.Pages.Inbox, SelleZo.Sequence.Runtime.Web.UI" %>
<%@ Register TagPrefix="ft" TagName="NewProcessControl" Src="~/_controltemplates/Flowtime/NewProcessControl.ascx" %>
<%@ Register TagPrefix="ft" TagName="InboxSummaryControl" Src="~/_controltemplates/Flowtime/InboxSummaryControl.ascx" %>
<%@ Register TagPrefix="ft" TagName="ProcessesIOwnControl" Src="~/_controltemplates/Flowtime/ProcessesIOwnControl.ascx" %>
<%@ Register TagPrefix="ft" TagName="UserMessagesGridControl" Src="~/_controltemplates/Flowtime/UserMessagesGridControl.ascx" %>
<asp:Content ContentPlaceHolderID="Content" runat="server">
<ft:NewProcessControl ID="NewProcessControl" runat="server" />
<ft:InboxSummaryControl ID="InboxSummaryControl" runat="server" />
<ft:ProcessesIOwnControl ID="ProcessesIOwnControl" runat="server" />
<ft:UserMessagesGridControl ID="UserMessagesGridControl" runat="server" />
</asp:Content>
