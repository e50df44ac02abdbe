<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Common.UserControls.WorkflowSpaceSelector, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<asp:Panel ID="WorkflowSelectorPanel" runat="server" />
<rad:RadAjaxLoadingPanel ID="RadAjaxLoadingPanel1" runat="server" />
<asp:Label ID="AllWorkflowsLabel" runat="server" />
<rad:RadListBox ID="RadListBoxSource" runat="server" />
<asp:Label ID="SelectedWorkflows" runat="server" />
<rad:RadListBox ID="RadListBoxDestination" runat="server" />
