<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Security.TablePermissionEditor, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="obs12" Namespace="SelleZo.Sequence.Design.Web.UI.Obs" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="AssignPermissionsPage" runat="server"><ContentTemplate><div id="AddPermissionSection" runat="server"></div><asp:DropDownList ID="EntityTypeDropDown" runat="server" /><rad:RadListBox ID="Destinationradlistbox" runat="server" /><asp:DropDownList ID="PermissionDropDown" runat="server" /><asp:CheckBox ID="PropagateToSubgroupsCheckBox" runat="server" /><rad:RadListBox ID="SourceRadListBox" runat="server" /><asp:Button ID="addGroupButton" runat="server" /><asp:Button ID="addUserButton" runat="server" /><asp:Button ID="removeGroupButton" runat="server" /><asp:TextBox ID="SearchTextBox" runat="server" /><asp:DropDownList ID="CascadeDropDown" runat="server" /><rad:RadListBox ID="sourceRadListBox" runat="server" /><obs12:ObsTree ID="obsTree" runat="server" /><asp:TextBox ID="SearchTextBoxVisible" runat="server" /><rad:RadListBox ID="SourceRadlistbox" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<input type="hidden" id="hiddenGrouptValue" runat="server" />
</form>
</body>
</html>
