<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Deployment.MappingTargetSelector, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="WizardPage1" runat="server" Title="Select the target"><ContentTemplate>
<rad:RadComboBox ID="cmbMemberType" runat="server" Enabled="false"><Items><rad:RadComboBoxItem Text="User" Value="1" /><rad:RadComboBoxItem Text="Group" Value="2" /></Items></rad:RadComboBox><asp:TextBox ID="SearchTextBox" runat="server" /><asp:Button ID="SearchButton" runat="server" Text="Search" OnClick="SearchButton_Click" /><rad:RadListBox ID="SourceRadListBox" runat="server" AllowTransfer="true" TransferToID="DestinationRadListBox" OnTransferring="SourceRadListBox_Transferring" OnDataBound="OnAvailableMembersDataBound" OnItemDataBound="OnAvailableMembersItemDataBound" /><asp:Button ID="AddGroupButton" runat="server" Text="Add" OnClick="AddGroupButton_Click" /><asp:Button ID="RemoveGroupButton" runat="server" Text="Remove" OnClick="RemoveGroupButton_Click" /><rad:RadListBox ID="DestinationRadListBox" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
