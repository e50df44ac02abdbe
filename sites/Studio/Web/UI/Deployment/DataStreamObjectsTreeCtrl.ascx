<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Deployment.DataStreamObjectsTreeCtrl, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<asp:TreeView ID="treeDeploymentElements" runat="server" />
<rad:RadComboBox ID="cmbUTCMBs" runat="server" />
