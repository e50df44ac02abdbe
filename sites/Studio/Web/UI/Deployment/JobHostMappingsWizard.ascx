<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Deployment.JobHostMappingsWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<rad:RadGrid ID="gridJobMappings" runat="server"><MasterTableView><Columns><rad:GridTemplateColumn><ItemTemplate><rad:RadComboBox ID="cmbTargetHosts" runat="server" /></ItemTemplate></rad:GridTemplateColumn></Columns></MasterTableView></rad:RadGrid>
<asp:ObjectDataSource ID="dsJobHost" runat="server" />
