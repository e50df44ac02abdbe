<%@ Page Language="C#" Inherits="SelleZo.Sequence.Runtime.Web.UI.Pages.ManageSharing, SelleZo.Sequence.Runtime.Web.UI" %>
<%@ Register TagPrefix="ft" TagName="SharedInstancesGridControl" Src="~/_controltemplates/Flowtime/SharedInstancesGridControl.ascx" %>
<asp:Content ContentPlaceHolderID="Content" runat="server">
<ft:SharedInstancesGridControl ID="SharedInstancesGridControl" runat="server" />
</asp:Content>
