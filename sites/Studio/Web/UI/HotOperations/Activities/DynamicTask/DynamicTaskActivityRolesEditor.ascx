<%@ Control Language="C#" Inherits="SelleZo.Sequence.HotOperations.Design.Web.UI.Activities.DynamicTask.DynamicTaskActivityRolesEditor, SelleZo.Sequence.HotOperations.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<asp:Label ID="RoleAssignmentLabel" runat="server" />
<rad:RadListBox ID="AvailableRolesListBox" runat="server" />
<rad:RadListBox ID="SelectedRolesListBox" runat="server" />
