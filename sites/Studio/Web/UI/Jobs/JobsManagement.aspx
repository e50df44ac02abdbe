<%@ Page Language="C#" Inherits="SelleZo.Sequence.Jobs.Design.Web.UI.JobsManagement, SelleZo.Sequence.Jobs.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<html>
<head runat="server"></head>
<body id="body" runat="server">
<form id="form1" runat="server">
<rad:RadScriptManager ID="RadScriptManager2" runat="server" />
<asp:Label ID="tableNameLabel" runat="server" />
<asp:Label ID="JobsHostLabel" runat="server" />
<sf:ComboBox ID="jobsHostComboBox" runat="server" AutoPostBack="true" OnSelectedIndexChanged="JobsHostComboBoxSelectedIndexChanged" />
<asp:LinkButton ID="RefreshGridLinkButton" runat="server" Text="Refresh" OnClick="RefreshGridLinkButtonClick" />
<div id="MainContainer" runat="server"><asp:UpdatePanel ID="JobsDefinitionUpdatePanel" runat="server"><ContentTemplate><rad:RadGrid ID="JobsDefinitionRadGrid" runat="server" OnNeedDataSource="JobsDefinitionRadGridNeedDataSource" OnItemCommand="JobsDefinitionRadGridItemCommand"><MasterTableView><Columns><rad:GridBoundColumn UniqueName="Name" DataField="Name" /><rad:GridBoundColumn UniqueName="Type" DataField="Type" /><rad:GridBoundColumn UniqueName="Status" DataField="Status" /><rad:GridBoundColumn UniqueName="LastRunResult" DataField="LastRunResult" /><rad:GridBoundColumn UniqueName="LastRunTime" DataField="LastRunTime" /><rad:GridBoundColumn UniqueName="NextRunTime" DataField="NextRunTime" /><rad:GridBoundColumn UniqueName="ActiveOnHost" DataField="Active" /><rad:GridTemplateColumn UniqueName="StartStop"><ItemTemplate><asp:LinkButton ID="StartJobLinkButton" runat="server" Text="Start" CommandName="start" CommandArgument='<%# DataBinder.Eval(Container, "DataItem.Id") %>' /><asp:LinkButton ID="StopJobLinkButton" runat="server" Text="Stop" CommandName="stop" CommandArgument='<%# DataBinder.Eval(Container, "DataItem.Id") %>' /></ItemTemplate></rad:GridTemplateColumn><rad:GridTemplateColumn UniqueName="EnableDisable"><ItemTemplate><asp:LinkButton ID="EnableJobLinkButton" runat="server" Text="Enable" CommandName="enable" CommandArgument='<%# DataBinder.Eval(Container, "DataItem.Id") %>' /><asp:LinkButton ID="DisableJobLinkButton" runat="server" Text="Disable" CommandName="disable" CommandArgument='<%# DataBinder.Eval(Container, "DataItem.Id") %>' /></ItemTemplate></rad:GridTemplateColumn><rad:GridTemplateColumn UniqueName="Delete"><ItemTemplate><asp:LinkButton ID="DeleteLinkButton" runat="server" Text="Delete" CommandName="delete" CommandArgument='<%# DataBinder.Eval(Container, "DataItem.Id") %>' /></ItemTemplate></rad:GridTemplateColumn><rad:GridTemplateColumn UniqueName="History" /></Columns></MasterTableView></rad:RadGrid><asp:Label ID="MessagesLabel" runat="server" /></ContentTemplate></asp:UpdatePanel></div>
<rad:RadWindow ID="JobsHistoryRadWindow" runat="server" />
<sf:Button ID="addButton" runat="server"><ContentTemplate><asp:Label ID="addNewRecordLabel" runat="server" /></ContentTemplate></sf:Button>
<asp:UpdateProgress ID="UpdateProgress1" runat="server"><ProgressTemplate></ProgressTemplate></asp:UpdateProgress>
</form>
</body>
</html>
