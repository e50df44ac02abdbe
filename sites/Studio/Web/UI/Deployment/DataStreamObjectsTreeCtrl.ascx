<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Deployment.DataStreamObjectsTreeCtrl, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<asp:TreeView ID="treeDeploymentElements" runat="server" ShowCheckBoxes="All" OnTreeNodeDataBound="treeDeploymentElements_TreeNodeDataBound" OnTreeNodeCheckChanged="treeDeploymentElements_TreeNodeCheckChanged" />
<rad:RadComboBox ID="cmbUTCMBs" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbUTCMBs_SelectedIndexChanged"><Items><rad:RadComboBoxItem Text="Overwrite" Value="0" /><rad:RadComboBoxItem Text="Incremental Only" Value="1" /></Items></rad:RadComboBox>
