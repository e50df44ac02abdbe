<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Administration.SolutionDashboard, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<html>
<head id="Head1" runat="server"></head>
<body id="body" runat="server">
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager" runat="server" />
<table id="mainTable" runat="server"></table>
<asp:Label ID="solutionNameLabel" runat="server" />
<asp:Label ID="solutionLabel" runat="server" />
<asp:LinkButton ID="editSolutionNameImage" runat="server" />
<asp:LinkButton ID="saveSolutionNameImage" runat="server" />
<rad:RadTextBox ID="solutionNameTextBox" runat="server" />
<asp:RequiredFieldValidator ID="SoutionNameRequiredValidator" runat="server" ControlToValidate="solutionNameTextBox" />
<asp:RegularExpressionValidator ID="SoutionNameRegularExpressionValidator" runat="server" ControlToValidate="solutionNameTextBox" />
<asp:CustomValidator ID="UniqueSolutionNameValidator" runat="server" />
<asp:Label ID="NumberOfCasesLabel" runat="server" />
<asp:Label ID="NumberOfCasesNoData" runat="server" />
<asp:Label ID="solutionCommonTasksLabel" runat="server" />
<asp:Label ID="SolutionIdLabel" runat="server" />
<asp:LinkButton ID="editDetailsLink" runat="server" />
<asp:LinkButton ID="exportPackageLink" runat="server" />
<asp:LinkButton ID="deleteSolutionLink" runat="server" OnClick="OnDeleteSolutionLinkClick" />
<asp:LinkButton ID="validateSolutionLink" runat="server" OnClick="OnValidateSolution" />
<asp:Label ID="masterWorkflowCommonTasksLabel" runat="server" />
<div id="existMasterWorkflowTasks" runat="server"></div>
<asp:Panel ID="masterWorkflowManage" runat="server" />
<div id="managePermissionAction" runat="server"></div>
<asp:LinkButton ID="managePermissionLink" runat="server" />
<div id="manageAccessPermissionAction" runat="server"></div>
<asp:LinkButton ID="manageAccessPermissionLink" runat="server" />
<asp:LinkButton ID="manageBusinessRulesLink" runat="server" />
<asp:LinkButton ID="attachObjectLink" runat="server" />
<asp:LinkButton ID="viewHistoryLink" runat="server" />
<asp:LinkButton ID="errorHandlingLink" runat="server" />
<asp:LinkButton ID="openDebuggerLink" runat="server" />
<asp:LinkButton ID="manageStagesListLink" runat="server" />
<asp:LinkButton ID="manageVariablesLink" runat="server" />
<div id="emptyMasterWorkflowTasks" runat="server"></div>
<asp:LinkButton ID="defineMasterWorkflowLink" runat="server" />
<div id="hotOperationCommonTasks" runat="server"></div>
<asp:Label ID="HotOperrationCommonTasksLabel" runat="server" />
<asp:LinkButton ID="manageResourcesLink" runat="server" />
<asp:LinkButton ID="managePlansLink" runat="server" />
<asp:LinkButton ID="manageEffortLink" runat="server" />
<asp:LinkButton ID="chooseContainerLink" runat="server" />
<asp:Label ID="averageSolutionDurationTitle" runat="server" />
<asp:Label ID="AverageSolutionDurationNoData" runat="server" />
<asp:Label ID="openCasesbyIntervalTitle" runat="server" />
<asp:Label ID="OpenCasesbyIntervalNoData" runat="server" />
</form>
</body>
</html>
