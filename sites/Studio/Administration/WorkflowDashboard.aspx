<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Administration.WorkflowDashboard, SelleZo.Sequence.Studio" %>
<html>
<head id="Head1" runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager" runat="server" />
<table id="mainTable" runat="server"></table>
<asp:Label ID="workflowNameLabel" runat="server" />
<asp:Label ID="versionDashboardLabel" runat="server" />
<asp:Label ID="NumerOfInstancesLabel" runat="server" />
<asp:Label ID="commonTasksLabel" runat="server" />
<div id="managePermissionAction" runat="server"></div>
<asp:LinkButton ID="managePermissionLink" runat="server" />
<div id="manageAccessPermissionAction" runat="server"></div>
<asp:LinkButton ID="manageAccessPermissionLink" runat="server" />
<asp:LinkButton ID="manageBusinessRulesLink" runat="server" />
<asp:LinkButton ID="attachObjectLink" runat="server" />
<asp:LinkButton ID="viewHistoryLink" runat="server" />
<asp:LinkButton ID="exportWorkflowLink" runat="server" />
<asp:LinkButton ID="errorHandlingLink" runat="server" />
<asp:LinkButton ID="deleteProcessLink" runat="server" />
<asp:LinkButton ID="openDebuggerLink" runat="server" />
<asp:Label ID="averageWorkflowDurationTitle" runat="server" />
<asp:Label ID="averageTaskDurationTitle" runat="server" />
<asp:Label ID="quickViewLabel" runat="server" />
<asp:Label ID="IdLabel" runat="server" />
<asp:Label ID="versionLastUpdateOnLabel" runat="server" />
<asp:Label ID="versionLastUpdateByLabel" runat="server" />
<asp:Label ID="activeLabel" runat="server" />
<asp:Label ID="LastInstnaceCreatedLabel" runat="server" />
<asp:Label ID="totalInstancesNumberLabel" runat="server" />
<asp:Label ID="openInstancesNumberLabel" runat="server" />
</form>
</body>
</html>
