<%@ Page Language="C#" Inherits="SelleZo.Sequence.Runtime.Web.UI.Pages.Delegations, SelleZo.Sequence.Runtime.Web.UI" %>
<%@ Register TagPrefix="ft" TagName="DelegationGridControl" Src="~/_controltemplates/Flowtime/DelegationGridControl.ascx" %>
<%@ Register TagPrefix="ft" TagName="ChangeUserGridControl" Src="~/_controltemplates/Flowtime/ChangeUserGridControl.ascx" %>
<asp:Content ContentPlaceHolderID="Content" runat="server">
<ft:DelegationGridControl ID="DelegationGridControl" runat="server" />
<ft:ChangeUserGridControl ID="ChangeUserGridControl" runat="server" />
</asp:Content>
