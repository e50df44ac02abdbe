<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Security.ActivityPermissionEditor, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<rad:RadScriptManager ID="ScriptManager" runat="server" />
<sd:WizardForm ID="WizardForm" runat="server" OnOkButtonClick="OnApplyAndAddNext" OnCancelButtonClick="ReturnToPreviusePage">
<sd:WizardTemplatedPage ID="AssignPermissionsPage" runat="server"><ContentTemplate><rad:RadWindow ID="SelectEntityRadWindow" runat="server"><ContentTemplate><sd:WizardForm ID="RadWindowWizardForm" runat="server" OnOkButtonClick="CopySelectedItemsToTextArea"><sd:WizardTemplatedPage ID="RadWindowWizardPage" runat="server"><ContentTemplate><asp:PlaceHolder ID="RadWindowWizardPlaceHolder" runat="server" /></ContentTemplate><FooterTemplate><sd:WizardButtonGroup ID="RadWindowButtons" runat="server" Buttons="Ok,Cancel" /></FooterTemplate></sd:WizardTemplatedPage></sd:WizardForm></ContentTemplate></rad:RadWindow><div id="GroupSettings" runat="server"></div><asp:DropDownList ID="PermissionDropDown" runat="server"><asp:ListItem Text="No Access" Value="0" /><asp:ListItem Text="Read" Value="1" /><asp:ListItem Text="Read and Write" Value="2" /><asp:ListItem Text="Full Control" Value="3" /></asp:DropDownList><asp:CustomValidator ID="SelectedEnityItemsAreaCustomValidator" runat="server" OnServerValidate="SelectedEnityItemsAreaCustomValidator_ServerValidate" /><asp:CheckBox ID="PublichCheckBox" runat="server" AutoPostBack="true" OnCheckedChanged="OnPublichCheckBoxCheckedChanged" /><asp:DropDownList ID="CascadeDropDown" runat="server"><asp:ListItem Text="No Cascade" Value="0" /><asp:ListItem Text="Lower Groups" Value="1" /><asp:ListItem Text="Upper Groups" Value="2" /><asp:ListItem Text="Upper and Lower Groups" Value="3" /></asp:DropDownList><asp:CheckBox ID="PropagateToSubgroupsCheckBox" runat="server" /><asp:Panel ID="SelectedEnityItemsArea" runat="server" /><asp:Button ID="SelectedEnityItemsButton" runat="server" /><asp:Label ID="Assign" runat="server" /><asp:Label ID="AssignInstruction" runat="server" /></ContentTemplate><FooterTemplate><sd:WizardButtonGroup ID="Buttons" runat="server" Buttons="Ok,Cancel" /></FooterTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
