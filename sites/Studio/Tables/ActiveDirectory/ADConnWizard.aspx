<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.ActiveDirectory.ADConnWizard, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<%@ Register TagPrefix="sx" Namespace="SelleZo.Sequence.Web.UI" Assembly="SelleZo.Sequence.Extensions" %>
<html>
<head runat="server"></head>
<body>
<form id="Form1" runat="server">
<asp:ScriptManager ID="PageScriptManager" runat="server" />
<sf:Grid ID="DomainsGridView" runat="server" OnItemDataBound="DomainsGridView_ItemDataBound" OnInsertCommand="DomainsGridView_UpsertCommand" OnUpdateCommand="DomainsGridView_UpsertCommand" OnItemDeleted="DomainsGridView_ItemDeleted"><MasterTableView><Columns><rad:GridTemplateColumn><ItemTemplate><asp:TextBox ID="txtName" runat="server" /><asp:CheckBox ID="chkUseCredentials" runat="server" /><asp:TextBox ID="txtCredentials" runat="server" /><asp:Button ID="btnCredentials" runat="server" /><asp:CheckBox ID="chkUseSsl" runat="server" /><asp:RadioButtonList ID="rblDomainType" runat="server" /><asp:TextBox ID="txtClientId" runat="server" /><asp:TextBox ID="txtIdentification" runat="server" /><asp:Panel ID="pnlOnPremise" runat="server" /><asp:Panel ID="pnlAzure" runat="server" /><asp:RequiredFieldValidator ID="rfvName" runat="server" ControlToValidate="txtName" /><asp:RequiredFieldValidator ID="rfvDomainType" runat="server" ControlToValidate="rblDomainType" /><asp:CustomValidator ID="cvCredentials" runat="server" ControlToValidate="txtCredentials" ValidateEmptyText="true" OnServerValidate="cvCredentials_ServerValidate" /><asp:RequiredFieldValidator ID="rfvClientId" runat="server" ControlToValidate="txtClientId" /><asp:RequiredFieldValidator ID="rfvIdentificationType" runat="server" /><asp:RequiredFieldValidator ID="rfvIdentification" runat="server" ControlToValidate="txtIdentification" /><asp:Button ID="btnSave" runat="server" /><asp:ImageButton ID="gbcDeleteDomainButtonColumn" runat="server" /><asp:Literal ID="ROLC_Credentials" runat="server" /><asp:Literal ID="lblDomainType" runat="server" /><asp:Label ID="lblLDAPPath" runat="server" /><asp:Label ID="lblLDAPPathExp" runat="server" /><asp:RequiredFieldValidator ID="rfvLDAPPath" runat="server" ControlToValidate="txtLDAPPath" /><asp:TextBox ID="txtLDAPPath" runat="server" /><asp:TextBox ID="txtFilter" runat="server" /></ItemTemplate></rad:GridTemplateColumn></Columns></MasterTableView></sf:Grid>
<asp:UpdatePanel ID="updatePanel" runat="server" />
<sd:ValidationSummary ID="validationSummary" runat="server" />
<sd:ValidationSummary ID="validationSummary1" runat="server" />
<sd:ValidationSummary ID="validationSummary2" runat="server" />
<sd:ValidationSummary ID="validationSummary3" runat="server" />
<sx:DataManagerControl ID="dmDataManager" runat="server" OnDataContextManagerCreating="dmDataManager_DataContextManagerCreating" />
<sf:DataSource ID="dsDomains" runat="server" />
<sf:DataSource ID="dsFilters" runat="server" />
<asp:Button ID="btnNext" runat="server" OnClick="btnNext_Click" />
</form>
</body>
</html>
