<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Security.TablePermissionEditor, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="obs12" Namespace="SelleZo.Sequence.Design.Web.UI.Obs" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server" OnOkButtonClick="OnApplyAndAddNext" OnCancelButtonClick="ReturnToPreviousePage">
<sd:WizardTemplatedPage ID="AssignPermissionsPage" runat="server"><ContentTemplate><div id="AddPermissionSection" runat="server"></div><asp:DropDownList ID="EntityTypeDropDown" runat="server" AutoPostBack="true" OnSelectedIndexChanged="OnEntityTypeDropDownSelectedIndexChanged"><asp:ListItem Text="Users" Value="Users" /><asp:ListItem Text="Groups" Value="Groups" /></asp:DropDownList><rad:RadListBox ID="Destinationradlistbox" runat="server" DataTextField="Name" DataValueField="Id" /><asp:DropDownList ID="PermissionDropDown" runat="server"><asp:ListItem Text="No Access" Value="0" /><asp:ListItem Text="Read" Value="1" /><asp:ListItem Text="Write" Value="2" /></asp:DropDownList><asp:CheckBox ID="PropagateToSubgroupsCheckBox" runat="server" /><asp:CheckBox ID="PublichCheckBox" runat="server" AutoPostBack="true" OnCheckedChanged="OnPublichCheckBoxCheckedChanged" /><asp:DropDownList ID="CascadeDropDown" runat="server" /><rad:RadListBox ID="SourceRadListBox" runat="server" DataTextField="EmpName" DataValueField="EmpId" AllowTransfer="true" AutoPostBackOnTransfer="true" TransferToID="Destinationradlistbox" OnTransferring="OnSourceRadListBoxTransferring" /><asp:TextBox ID="SearchTextBox" runat="server" /><asp:Button ID="SearchButton" runat="server" Text="Search" OnClick="OnSearchClick" /><obs12:ObsTree ID="obsTree" runat="server" /><asp:Button ID="addGroupButton" runat="server" /><asp:Button ID="addUserButton" runat="server" /><asp:Button ID="removeGroupButton" runat="server" /><asp:TextBox ID="SearchTextBoxVisible" runat="server" /></ContentTemplate><FooterTemplate><sd:WizardButtonGroup ID="Buttons" runat="server" Buttons="Ok,Cancel" /></FooterTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<input type="hidden" id="hiddenGrouptValue" runat="server" />
</form>
</body>
</html>
