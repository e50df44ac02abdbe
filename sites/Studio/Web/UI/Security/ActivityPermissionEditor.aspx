<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Security.ActivityPermissionEditor, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="AssignPermissionsPage" runat="server"><ContentTemplate><rad:RadWindow ID="SelectEntityRadWindow" runat="server" /><asp:PlaceHolder ID="RadWindowWizardPlaceHolder" runat="server" /><div id="GroupSettings" runat="server"></div><asp:DropDownList ID="PermissionDropDown" runat="server" /><asp:CustomValidator ID="SelectedEnityItemsAreaCustomValidator" runat="server" /><asp:CheckBox ID="PublichCheckBox" runat="server" /><asp:DropDownList ID="CascadeDropDown" runat="server" /><asp:CheckBox ID="PropagateToSubgroupsCheckBox" runat="server" /><asp:Panel ID="SelectedEnityItemsArea" runat="server" /><asp:Button ID="SelectedEnityItemsButton" runat="server" /><asp:Label ID="Assign" runat="server" /><asp:Label ID="AssignInstruction" runat="server" /><asp:Panel ID="selectedEnityItemsArea" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
