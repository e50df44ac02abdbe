<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Deployment.ObjectsTreeCtrl, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<asp:TreeView ID="treeDeploymentElements" runat="server" ShowCheckBoxes="All" OnTreeNodeDataBound="treeDeploymentElements_TreeNodeDataBound" OnTreeNodeCheckChanged="treeDeploymentElements_TreeNodeCheckChanged" />
<sf:ComboBox ID="cmbUTCMBs" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbUTCMBs_SelectedIndexChanged"><Items><rad:RadComboBoxItem Text="Overwrite" Value="0" /><rad:RadComboBoxItem Text="Incremental Only" Value="1" /></Items></sf:ComboBox>
<sf:ComboBox ID="cmbExtrenalFiles" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbExtrenalFiles_SelectedIndexChanged"><Items><rad:RadComboBoxItem Text="Overwrite Existing File" Value="0" /><rad:RadComboBoxItem Text="Keep Existing File" Value="1" /></Items></sf:ComboBox>
