<%@ Page Language="C#" Inherits="SelleZo.Sequence.Runtime.Web.UI.Pages.ProcessesList, SelleZo.Sequence.Runtime.Web.UI" %>
<%@ Register TagPrefix="ft" TagName="ProcessesGridControl" Src="~/_controltemplates/Flowtime/ProcessesGridControl.ascx" %>
<asp:Content ContentPlaceHolderID="Content" runat="server">
<ft:ProcessesGridControl ID="Processes" runat="server" />
</asp:Content>
