<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.JobsManagement, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<html>
<head runat="server"></head>
<body id="body" runat="server">
<form id="form1" runat="server">
<rad:RadScriptManager ID="RadScriptManager2" runat="server" />
<rad:RadGrid ID="JobsDefinitionRadGrid" runat="server" OnNeedDataSource="JobsDefinitionRadGridNeedDataSource" OnItemDataBound="JobsDefinitionRadGridItemDataBound" OnItemCommand="JobsDefinitionRadGridItemCommand"><MasterTableView DataKeyNames="Id"><Columns><rad:GridButtonColumn UniqueName="EditColumn" ButtonType="ImageButton" /><rad:GridBoundColumn DataField="Name" /><rad:GridBoundColumn DataField="Type" /><rad:GridBoundColumn DataField="Status" /><rad:GridBoundColumn DataField="LastRunResult" /><rad:GridBoundColumn DataField="LastRunTime" /><rad:GridBoundColumn DataField="NextRunTime" /><rad:GridTemplateColumn UniqueName="StartStop"><ItemTemplate><asp:LinkButton ID="StartJobLinkButton" runat="server" Text="Start" CommandName="start" CommandArgument='<%# DataBinder.Eval(Container, "DataItem.Id") %>' /><asp:LinkButton ID="StartJobDisableLinkButton" runat="server" Text="Start" Enabled="false" /><asp:LinkButton ID="StopJobLinkButton" runat="server" Text="Stop" CommandName="stop" CommandArgument='<%# DataBinder.Eval(Container, "DataItem.Id") %>' /><asp:LinkButton ID="StopJobDisableLinkButton" runat="server" Text="Stop" Enabled="false" /><asp:Image ID="StatusLoadingImage" runat="server" /></ItemTemplate></rad:GridTemplateColumn><rad:GridTemplateColumn UniqueName="EnableDisable"><ItemTemplate><asp:LinkButton ID="EnableJobLinkButton" runat="server" Text="Enable" CommandName="enable" CommandArgument='<%# DataBinder.Eval(Container, "DataItem.Id") %>' /><asp:LinkButton ID="DisableJobLinkButton" runat="server" Text="Disable" CommandName="disable" CommandArgument='<%# DataBinder.Eval(Container, "DataItem.Id") %>' /></ItemTemplate></rad:GridTemplateColumn><rad:GridTemplateColumn UniqueName="Delete"><ItemTemplate><asp:LinkButton ID="DeleteJobLinkButton" runat="server" Text="Delete" CommandName="delete" CommandArgument='<%# DataBinder.Eval(Container, "DataItem.Id") %>' /><asp:LinkButton ID="DeleteJobDisableLinkButton" runat="server" Text="Delete" Enabled="false" /></ItemTemplate></rad:GridTemplateColumn><rad:GridTemplateColumn UniqueName="History"><ItemTemplate><asp:LinkButton ID="JobHistoryLinkButton" runat="server" /></ItemTemplate></rad:GridTemplateColumn></Columns></MasterTableView></rad:RadGrid>
<asp:Label ID="tableNameLabel" runat="server" />
<asp:Label ID="JobsHostLabel" runat="server" />
<sf:ComboBox ID="jobsHostComboBox" runat="server" AutoPostBack="true" OnSelectedIndexChanged="JobsHostComboBoxSelectedIndexChanged" />
<asp:LinkButton ID="RefreshGridLinkButton" runat="server" OnClick="RefreshGridLinkButtonClick" />
<div id="MainContainer" runat="server"></div>
<asp:UpdatePanel ID="JobsDefinitionUpdatePanel" runat="server" />
<asp:Label ID="MessagesLabel" runat="server" />
<rad:RadWindow ID="JobsHistoryRadWindow" runat="server" />
<sf:Button ID="addButton" runat="server" /><asp:Label ID="addNewRecordLabel" runat="server" />
<asp:UpdateProgress ID="UpdateProgress1" runat="server" />
</form>
</body>
</html>
