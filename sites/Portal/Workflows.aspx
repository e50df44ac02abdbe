<%@ Page Language="C#" Inherits="SelleZo.Sequence.Runtime.Web.UI.Pages.Workflows, SelleZo.Sequence.Runtime.Web.UI" %>
<%@ Register TagPrefix="ft" TagName="WorkflowsControl" Src="~/_controltemplates/Flowtime/WorkflowsControl.ascx" %>
<asp:Content ContentPlaceHolderID="Content" runat="server">
<ft:WorkflowsControl ID="WorkflowsControl" runat="server" />
</asp:Content>
