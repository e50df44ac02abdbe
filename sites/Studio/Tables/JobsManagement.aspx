<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.JobsManagement, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<html>
<head runat="server"></head>
<body id="body" runat="server">
<form id="form1" runat="server">
<rad:RadScriptManager ID="RadScriptManager2" runat="server" />
<rad:RadGrid ID="JobsDefinitionRadGrid" runat="server"><MasterTableView><Columns><rad:GridTemplateColumn><ItemTemplate><asp:LinkButton ID="EnableJobLinkButton" runat="server" /><asp:LinkButton ID="DisableJobLinkButton" runat="server" /><asp:LinkButton ID="StartJobLinkButton" runat="server" /><asp:LinkButton ID="StopJobLinkButton" runat="server" /><asp:LinkButton ID="StartJobDisableLinkButton" runat="server" /><asp:LinkButton ID="StopJobDisableLinkButton" runat="server" /><asp:LinkButton ID="DeleteJobLinkButton" runat="server" /><asp:LinkButton ID="DeleteJobDisableLinkButton" runat="server" /><asp:LinkButton ID="JobHistoryLinkButton" runat="server" /><asp:Image ID="StatusLoadingImage" runat="server" /></ItemTemplate></rad:GridTemplateColumn></Columns></MasterTableView></rad:RadGrid>
<asp:Label ID="tableNameLabel" runat="server" />
<asp:Label ID="JobsHostLabel" runat="server" />
<sf:ComboBox ID="jobsHostComboBox" runat="server" />
<asp:LinkButton ID="RefreshGridLinkButton" runat="server" />
<div id="MainContainer" runat="server"></div>
<asp:UpdatePanel ID="JobsDefinitionUpdatePanel" runat="server" />
<asp:Label ID="MessagesLabel" runat="server" />
<rad:RadWindow ID="JobsHistoryRadWindow" runat="server" />
<sf:Button ID="addButton" runat="server" /><asp:Label ID="addNewRecordLabel" runat="server" />
<asp:UpdateProgress ID="UpdateProgress1" runat="server" />
</form>
</body>
</html>
