<%@ Page Language="C#" Inherits="SelleZo.Sequence.Runtime.Web.UI.Pages.Process, SelleZo.Sequence.Runtime.Web.UI" %>
<%@ Register TagPrefix="ft" TagName="ProcessInstancesGridControl" Src="~/_controltemplates/Flowtime/ProcessInstancesGridControl.ascx" %>
<asp:Content ContentPlaceHolderID="Content" runat="server">
<a id="BackButton" runat="server"></a>
<ft:ProcessInstancesGridControl ID="ProcessInstancesGridControl" runat="server" />
</asp:Content>
