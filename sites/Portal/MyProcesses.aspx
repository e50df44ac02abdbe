<%@ Page Language="C#" Inherits="SelleZo.Sequence.Runtime.Web.UI.Pages.MyProcesses, SelleZo.Sequence.Runtime.Web.UI" %>
<%@ Register TagPrefix="ft" TagName="UserInstancesGridControl" Src="~/_controltemplates/Flowtime/UserInstancesGridControl.ascx" %>
<asp:Content ContentPlaceHolderID="Content" runat="server">
<ft:UserInstancesGridControl ID="UserInstancesGridControl" runat="server" />
</asp:Content>
