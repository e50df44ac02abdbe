<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Obs.EditGroupPermissions, SelleZo.Sequence.Design" MasterPageFile="~/Web/UI/Masters/ObsMaster.master" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<asp:Content ContentPlaceHolderID="content" runat="server">
<asp:Literal ID="PageDescriptionLiteral" runat="server" />
<asp:PlaceHolder ID="SelectWorkflowsPlaceHolder" runat="server">
<asp:Label ID="WorkflowsLabel" runat="server" />
<asp:UpdatePanel ID="SelectWorkflowUpdatePanel" runat="server" />
<rad:RadListBox ID="AvailableWorkflowsListBox" runat="server" AllowTransfer="true" AutoPostBackOnTransfer="true" TransferToID="SelectedWorkflowsListBox"><HeaderTemplate><asp:Label ID="AvailableWorkflowLabel" runat="server" /></HeaderTemplate></rad:RadListBox>
<rad:RadListBox ID="SelectedWorkflowsListBox" runat="server"><HeaderTemplate><asp:Label ID="SelectedWorkflowsLabel" runat="server" /></HeaderTemplate></rad:RadListBox>
</asp:PlaceHolder>
<asp:Label ID="AccessTypeLabel" runat="server" />
<rad:RadComboBox ID="AccessTypeComboBox" runat="server"><Items><rad:RadComboBoxItem Text="No Access" Value="None" /><rad:RadComboBoxItem Text="Read" Value="Read" /><rad:RadComboBoxItem Text="Read and Write" Value="Resubmit" /><rad:RadComboBoxItem Text="Full Control" Value="FullControl" /><rad:RadComboBoxItem Text="No permission" Value="Undefined" /></Items></rad:RadComboBox>
<asp:CheckBox ID="PublicCheckBox" runat="server" AutoPostBack="true" OnCheckedChanged="PublicCheckBoxCheckedChanged" />
<asp:Label ID="CascadeLabel" runat="server" />
<rad:RadComboBox ID="CascadeComboBox" runat="server"><Items><rad:RadComboBoxItem Text="No Cascade" Value="None" /><rad:RadComboBoxItem Text="Lower Groups" Value="Lower" /><rad:RadComboBoxItem Text="Upper Groups" Value="Upper" /><rad:RadComboBoxItem Text="Upper and Lower Groups" Value="UpperAndLower" /></Items></rad:RadComboBox>
<asp:CheckBox ID="PropegateToSubGroupsCheckBox" runat="server" />
<rad:RadButton ID="SaveButton" runat="server" OnClick="SaveButtonClick" />
<input type="button" id="btnClose" runat="server" />
</asp:Content>
