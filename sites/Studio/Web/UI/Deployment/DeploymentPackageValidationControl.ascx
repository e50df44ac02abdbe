<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Deployment.DeploymentPackageValidationControl, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<rad:RadGrid ID="ValidationMessagesGridView" runat="server" AutoGenerateColumns="false" OnItemDataBound="ValidationMessagesGridView_ItemDataBound"><MasterTableView><Columns><rad:GridTemplateColumn><ItemTemplate><asp:Image ID="IconImage" runat="server" /><asp:HyperLink ID="linkMessage" runat="server" /></ItemTemplate></rad:GridTemplateColumn></Columns></MasterTableView></rad:RadGrid>
<asp:Panel ID="ValidationSuccessPanel" runat="server" />
<asp:Literal ID="lblMessage" runat="server" />
<asp:Panel ID="ValidationMessagesGridPanel" runat="server" />
<asp:CheckBox ID="chkShowErrors" runat="server" Text="Errors" Checked="true" />
<asp:CheckBox ID="chkShowWarnings" runat="server" Text="Warnings" Checked="true" />
<asp:CheckBox ID="chkShowInformation" runat="server" Text="Information" Checked="true" />
<sd:WizardButton ID="btnRefresh" runat="server" Text="Refresh" OnClick="btnRefresh_Click" />
<asp:Label ID="lblValidationFailedHeader" runat="server" />
<asp:UpdatePanel ID="updatePanel" runat="server" />
