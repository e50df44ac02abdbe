<%@ Page Language="C#" Inherits="SelleZo.Sequence.Runtime.Web.UI.Pages.ActiveProcesses, SelleZo.Sequence.Runtime.Web.UI" %>
<%@ Register TagPrefix="ft" TagName="ActiveProcessesControl" Src="~/_controltemplates/Flowtime/ActiveProcessesControl.ascx" %>
<asp:Content ContentPlaceHolderID="Content" runat="server">
<ft:ActiveProcessesControl ID="ActiveProcessesControl" runat="server" />
</asp:Content>
