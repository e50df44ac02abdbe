<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Security.RoleAssignmentsEditor, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="GroupExpressionRoleAssignments" Src="~/Web/UI/Security/GroupExpressionRoleAssignments.ascx" %>
<%@ Register TagPrefix="uc" TagName="GroupRoleAssignments" Src="~/Web/UI/Security/GroupRoleAssignments.ascx" %>
<%@ Register TagPrefix="uc" TagName="UserExpressionRoleAssignments" Src="~/Web/UI/Security/UserExpressionRoleAssignments.ascx" %>
<%@ Register TagPrefix="uc" TagName="UserRoleAssignments" Src="~/Web/UI/Security/UserRoleAssignments.ascx" %>
<asp:MultiView ID="AssignmentsView" runat="server" ActiveViewIndex="0">
<asp:View ID="GroupsStep" runat="server"><uc:GroupRoleAssignments ID="GroupPickerControl" runat="server" OnRoleAssignmentsLoaded="GroupPickerControl_RoleAssignmentsLoaded" OnNeedDataSource="AssignmentPickerControl_NeedDataSource" OnRetrieveRuntime="AssignmentPickerControl_RetrieveRuntime" /></asp:View>
<asp:View ID="UsersStep" runat="server"><uc:UserRoleAssignments ID="UserPickerControl" runat="server" OnRoleAssignmentsLoaded="UserPickerControl_RoleAssignmentsLoaded" OnNeedDataSource="AssignmentPickerControl_NeedDataSource" OnRetrieveRuntime="AssignmentPickerControl_RetrieveRuntime" /></asp:View>
<asp:View ID="GroupExpressionsStep" runat="server"><uc:GroupExpressionRoleAssignments ID="GroupExpressionsControl" runat="server" OnRoleAssignmentsLoaded="GroupExpressionsControl_RoleAssignmentsLoaded" OnNeedDataSource="AssignmentPickerControl_NeedDataSource" OnRetrieveRuntime="AssignmentPickerControl_RetrieveRuntime" /></asp:View>
<asp:View ID="UserExpressionsStep" runat="server"><uc:UserExpressionRoleAssignments ID="UserExpressionsControl" runat="server" OnRoleAssignmentsLoaded="UserExpressionsControl_RoleAssignmentsLoaded" OnNeedDataSource="AssignmentPickerControl_NeedDataSource" OnRetrieveRuntime="AssignmentPickerControl_RetrieveRuntime" /></asp:View>
</asp:MultiView>
<sd:TabStrip ID="Tabs" runat="server" OnSelectedIndexChanging="Tabs_SelectedIndexChanging" OnSelectedIndexChanged="Tabs_SelectedIndexChanged">
<sd:TabStripItem ID="GroupsTab" runat="server" Selected="true" />
<sd:TabStripItem ID="UsersTab" runat="server" />
<sd:TabStripItem ID="GroupExpressionsTab" runat="server" />
<sd:TabStripItem ID="UserExpressionsTab" runat="server" />
</sd:TabStrip>
<asp:UpdatePanel ID="updatePanel" runat="server" UpdateMode="Conditional" />
<asp:CustomValidator ID="RoleAssignmentsCustomValidator" runat="server" OnServerValidate="RoleAssignmentsCustomValidator_ServerValidate" />
<sd:ValidationSummary ID="RoleAssignmentsValidationSummary" runat="server" />
