<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Security.RoleAssignmentsEditor, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="GroupExpressionRoleAssignments" Src="~/Web/UI/Security/GroupExpressionRoleAssignments.ascx" %>
<%@ Register TagPrefix="uc" TagName="GroupRoleAssignments" Src="~/Web/UI/Security/GroupRoleAssignments.ascx" %>
<%@ Register TagPrefix="uc" TagName="UserExpressionRoleAssignments" Src="~/Web/UI/Security/UserExpressionRoleAssignments.ascx" %>
<%@ Register TagPrefix="uc" TagName="UserRoleAssignments" Src="~/Web/UI/Security/UserRoleAssignments.ascx" %>
<asp:MultiView ID="AssignmentsView" runat="server">
<asp:View ID="GroupsStep" runat="server" />
<asp:View ID="UsersStep" runat="server" />
<asp:View ID="GroupExpressionsStep" runat="server" />
<asp:View ID="UserExpressionsStep" runat="server" />
</asp:MultiView>
<sd:TabStrip ID="Tabs" runat="server" OnSelectedIndexChanging="Tabs_SelectedIndexChanging" OnSelectedIndexChanged="Tabs_SelectedIndexChanged">
<sd:TabStripItem ID="GroupsTab" runat="server" />
<sd:TabStripItem ID="UsersTab" runat="server" />
<sd:TabStripItem ID="GroupExpressionsTab" runat="server" />
<sd:TabStripItem ID="UserExpressionsTab" runat="server" />
</sd:TabStrip>
<asp:UpdatePanel ID="updatePanel" runat="server" UpdateMode="Conditional" />
<uc:GroupRoleAssignments ID="GroupPickerControl" runat="server" OnRoleAssignmentsLoaded="GroupPickerControl_RoleAssignmentsLoaded" OnNeedDataSource="AssignmentPickerControl_NeedDataSource" OnRetrieveRuntime="AssignmentPickerControl_RetrieveRuntime" />
<uc:UserRoleAssignments ID="UserPickerControl" runat="server" OnRoleAssignmentsLoaded="UserPickerControl_RoleAssignmentsLoaded" OnNeedDataSource="AssignmentPickerControl_NeedDataSource" OnRetrieveRuntime="AssignmentPickerControl_RetrieveRuntime" />
<uc:GroupExpressionRoleAssignments ID="GroupExpressionsControl" runat="server" OnRoleAssignmentsLoaded="GroupExpressionsControl_RoleAssignmentsLoaded" OnNeedDataSource="AssignmentPickerControl_NeedDataSource" OnRetrieveRuntime="AssignmentPickerControl_RetrieveRuntime" />
<uc:UserExpressionRoleAssignments ID="UserExpressionsControl" runat="server" OnRoleAssignmentsLoaded="UserExpressionsControl_RoleAssignmentsLoaded" OnNeedDataSource="AssignmentPickerControl_NeedDataSource" OnRetrieveRuntime="AssignmentPickerControl_RetrieveRuntime" />
<asp:CustomValidator ID="RoleAssignmentsCustomValidator" runat="server" OnServerValidate="RoleAssignmentsCustomValidator_ServerValidate" />
<sd:ValidationSummary ID="RoleAssignmentsValidationSummary" runat="server" />
