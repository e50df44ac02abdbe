<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Administration.WorkflowSpaceDashboard, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="uc" TagName="DashboardPart" Src="~/Web/UI/Analytics/DashboardPart.ascx" %>
<html>
<head id="Head1" runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager" runat="server" />
<table id="mainTable" runat="server"></table>
<asp:ListView ID="workflowTemplateList" runat="server" OnItemDataBound="OnWorkflowTemplateItemDataBound"><LayoutTemplate><asp:Label ID="templateTitleLabel" runat="server" /><asp:PlaceHolder ID="itemPlaceholder" runat="server" /></LayoutTemplate><ItemTemplate><asp:Label ID="templateLabel" runat="server" /><asp:Label ID="countLabel" runat="server" /></ItemTemplate></asp:ListView>
<asp:Label ID="spaceNameLabel" runat="server" />
<asp:Label ID="dashboardLabel" runat="server" />
<asp:Label ID="NumerOfInstancesLabel" runat="server" />
<asp:Label ID="activeVersionLabel" runat="server" />
<asp:Label ID="IdLabel" runat="server" />
<asp:Label ID="CreatedAtLabel" runat="server" />
<asp:Label ID="lastUpdatedLabel" runat="server" />
<asp:Label ID="updatedByLabel" runat="server" />
<asp:LinkButton ID="errorHandlingLink" runat="server" />
<div id="managePermissionAction" runat="server"></div>
<asp:LinkButton ID="managePermissionLink" runat="server" />
<div id="manageAccessPermissionAction" runat="server"></div>
<asp:LinkButton ID="manageAccessPermissionLink" runat="server" />
<div id="manageAccessDesigntimePermissionAction" runat="server"></div>
<asp:LinkButton ID="manageAccessDesigntimePermissionLink" runat="server" />
<div id="convertToRoleBasedPermissionsAction" runat="server"></div>
<asp:LinkButton ID="convertToRoleBasedPermissionsLink" runat="server" />
<asp:PlaceHolder ID="AnalyticsPartPlaceHolder" runat="server"><uc:DashboardPart ID="DashboardPart" runat="server" /></asp:PlaceHolder>
<asp:Label ID="workflowVersionsLabel" runat="server" />
<asp:Label ID="averageWorkflowDurationTitle" runat="server" />
<asp:Label ID="openInstancesByIntervalTitle" runat="server" />
<asp:Label ID="NumberOfCasesNoData" runat="server" />
</form>
</body>
</html>
