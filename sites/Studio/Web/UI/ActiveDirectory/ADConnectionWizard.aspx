<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.ActiveDirectory.ADConnectionWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<%@ Register TagPrefix="sx" Namespace="SelleZo.Sequence.Web.UI" Assembly="SelleZo.Sequence.Extensions" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<rad:RadScriptManager ID="ScriptManager" runat="server" />
<sx:DataManagerControl ID="dmDataManager" runat="server" OnDataContextManagerCreating="dmDataManager_DataContextManagerCreating" />
<sf:DataSource ID="dsDomains" runat="server" QueryName="Domains" />
<sf:DataSource ID="dsConnections" runat="server" QueryName="Connections" />
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="ActiveDirectoryConnectionSettingsWizard" runat="server"><ContentTemplate><sf:Grid ID="DomainsGridView" runat="server" DataSourceID="dsDomains" AllowAutomaticDeletes="true" OnItemDataBound="DomainsGridView_ItemDataBound" OnItemDeleted="DomainsGridView_ItemDeleted" OnInsertCommand="DomainsGridView_UpsertCommand" OnUpdateCommand="DomainsGridView_UpsertCommand"><MasterTableView DataKeyNames="Id"><Columns>
<rad:GridBoundColumn UniqueName="Name" DataField="Name" />
<rad:GridTemplateColumn UniqueName="DomainType"><ItemTemplate><asp:Literal ID="lblDomainType" runat="server" /></ItemTemplate></rad:GridTemplateColumn>
<rad:GridTemplateColumn UniqueName="Credentials"><ItemTemplate><asp:Literal ID="ROLC_Credentials" runat="server" /></ItemTemplate></rad:GridTemplateColumn>
<rad:GridTemplateColumn UniqueName="Delete"><ItemTemplate><asp:ImageButton ID="gbcDeleteDomainButtonColumn" runat="server" CommandName="Delete" /></ItemTemplate></rad:GridTemplateColumn>
</Columns><EditFormSettings EditFormType="Template"><FormTemplate><asp:TextBox ID="txtName" runat="server" /><asp:RequiredFieldValidator ID="rfvName" ControlToValidate="txtName" runat="server" /><asp:RadioButtonList ID="rblDomainType" runat="server"><asp:ListItem Text="On Premises" Value="False" /><asp:ListItem Text="Azure" Value="True" /></asp:RadioButtonList><asp:RequiredFieldValidator ID="rfvDomainType" ControlToValidate="rblDomainType" runat="server" /><asp:Panel ID="pnlOnPremise" runat="server"><asp:CheckBox ID="chkUseCredentials" runat="server" /><asp:TextBox ID="txtCredentials" runat="server" /><asp:Button ID="btnCredentials" runat="server" Text="..." /><asp:CustomValidator ID="cvCredentials" ControlToValidate="txtCredentials" ValidationGroup="OnPremise" ValidateEmptyText="true" runat="server" OnServerValidate="cvCredentials_ServerValidate" /><asp:CheckBox ID="chkUseSsl" runat="server" /></asp:Panel><asp:Panel ID="pnlAzure" runat="server"><asp:TextBox ID="txtClientId" runat="server" /><asp:RequiredFieldValidator ID="rfvClientId" ControlToValidate="txtClientId" ValidationGroup="Azure" runat="server" /><asp:TextBox ID="txtIdentification" runat="server" /><asp:RequiredFieldValidator ID="rfvIdentificationType" ControlToValidate="txtIdentification" ValidationGroup="Azure" runat="server" /><asp:RequiredFieldValidator ID="rfvIdentification" ControlToValidate="txtIdentification" ValidationGroup="Azure" runat="server" /></asp:Panel><asp:CheckBox ID="chkSynchronizeGroupManagers" runat="server" /><asp:Button ID="btnSave" runat="server" Text="Save" CommandName="Update" /><asp:Button ID="btnCancel" runat="server" Text="Cancel" CommandName="Cancel" CausesValidation="false" /></FormTemplate></EditFormSettings><DetailTables><rad:GridTableView Name="Connections" DataKeyNames="Id" DataSourceID="dsConnections"><ParentTableRelation><rad:GridRelationFields MasterKeyField="Id" DetailKeyField="DomainId" /></ParentTableRelation><Columns>
<rad:GridBoundColumn UniqueName="LDAPPath" DataField="LDAPPath" />
<rad:GridBoundColumn UniqueName="Filter" DataField="Filter" />
<rad:GridBoundColumn UniqueName="TenantID" DataField="TenantID" />
<rad:GridBoundColumn UniqueName="AzureUserFilter" DataField="AzureUserFilter" />
<rad:GridBoundColumn UniqueName="AzureGroupFilter" DataField="AzureGroupFilter" />
</Columns><EditFormSettings EditFormType="Template"><FormTemplate><asp:Label ID="lblLDAPPath" runat="server" /><asp:TextBox ID="txtLDAPPath" runat="server" /><asp:Label ID="lblLDAPPathExp" runat="server" /><asp:RequiredFieldValidator ID="rfvLDAPPath" ControlToValidate="txtLDAPPath" runat="server" /><asp:Panel ID="pnlOnPremise" runat="server"><asp:TextBox ID="txtFilter" runat="server" /></asp:Panel><asp:Panel ID="pnlAzure" runat="server"><asp:RadioButton ID="GroupMembershipRadioButton" runat="server" GroupName="FilterType" AutoPostBack="true" OnCheckedChanged="OnFilterTypeCheckedChanged" /><asp:TextBox ID="GroupIdTextbox" runat="server" /><asp:RegularExpressionValidator ID="GroupIdRegularExpressionValidator" ControlToValidate="GroupIdTextbox" ValidationGroup="Azure" ValidationExpression="[0-9a-fA-F]{8}-[0-9a-fA-F]{4}-[0-9a-fA-F]{4}-[0-9a-fA-F]{4}-[0-9a-fA-F]{12}" runat="server" /><asp:CheckBox ID="UsersOnlyCheckBox" runat="server" /><asp:RadioButton ID="FiltersRadioButton" runat="server" GroupName="FilterType" AutoPostBack="true" OnCheckedChanged="OnFilterTypeCheckedChanged" /><asp:TextBox ID="txtUserFilter" runat="server" /><asp:TextBox ID="txtGroupFilter" runat="server" /></asp:Panel><asp:Button ID="btnSave" runat="server" Text="Save" CommandName="Update" /><asp:Button ID="btnCancel" runat="server" Text="Cancel" CommandName="Cancel" CausesValidation="false" /></FormTemplate></EditFormSettings></rad:GridTableView></DetailTables></MasterTableView></sf:Grid></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
