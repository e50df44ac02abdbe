<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.OrgTree.ResAdmin.EditGroupPermissions, SelleZo.Sequence.Studio" MasterPageFile="~/ObsMaster.Master" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<asp:Content ContentPlaceHolderID="content" runat="server">
<asp:Literal ID="PageDescriptionLiteral" runat="server" />
<asp:PlaceHolder ID="SelectWorkflowsPlaceHolder" runat="server" />
<asp:Label ID="WorkflowsLabel" runat="server" />
<asp:UpdatePanel ID="SelectWorkflowUpdatePanel" runat="server" />
<rad:RadListBox ID="AvailableWorkflowsListBox" runat="server"><HeaderTemplate><asp:Label ID="AvailableWorkflowLabel" runat="server" /></HeaderTemplate></rad:RadListBox>
<rad:RadListBox ID="SelectedWorkflowsListBox" runat="server"><HeaderTemplate><asp:Label ID="SelectedWorkflowsLabel" runat="server" /></HeaderTemplate></rad:RadListBox>
<asp:Label ID="AccessTypeLabel" runat="server" />
<rad:RadComboBox ID="AccessTypeComboBox" runat="server" />
<asp:CheckBox ID="PublicCheckBox" runat="server" />
<asp:Label ID="CascadeLabel" runat="server" />
<rad:RadComboBox ID="CascadeComboBox" runat="server" />
<asp:CheckBox ID="PropegateToSubGroupsCheckBox" runat="server" />
<rad:RadButton ID="SaveButton" runat="server" />
<input type="button" id="btnClose" runat="server" />
</asp:Content>
