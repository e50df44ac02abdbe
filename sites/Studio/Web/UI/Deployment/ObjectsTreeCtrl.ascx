<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Deployment.ObjectsTreeCtrl, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<asp:TreeView ID="treeDeploymentElements" runat="server" />
<sf:ComboBox ID="cmbUTCMBs" runat="server" />
<sf:ComboBox ID="cmbExtrenalFiles" runat="server" />
