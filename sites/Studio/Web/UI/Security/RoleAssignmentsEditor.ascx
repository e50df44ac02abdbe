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
<sd:TabStrip ID="Tabs" runat="server">
<sd:TabStripItem ID="GroupsTab" runat="server" />
<sd:TabStripItem ID="UsersTab" runat="server" />
<sd:TabStripItem ID="GroupExpressionsTab" runat="server" />
<sd:TabStripItem ID="UserExpressionsTab" runat="server" />
</sd:TabStrip>
<asp:UpdatePanel ID="updatePanel" runat="server" />
<uc:GroupRoleAssignments ID="GroupPickerControl" runat="server" />
<uc:UserRoleAssignments ID="UserPickerControl" runat="server" />
<uc:GroupExpressionRoleAssignments ID="GroupExpressionsControl" runat="server" />
<uc:UserExpressionRoleAssignments ID="UserExpressionsControl" runat="server" />
<asp:CustomValidator ID="RoleAssignmentsCustomValidator" runat="server" />
<sd:ValidationSummary ID="RoleAssignmentsValidationSummary" runat="server" />
