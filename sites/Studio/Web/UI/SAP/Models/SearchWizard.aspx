<%@ Page Language="C#" Inherits="SelleZo.Sequence.SAPConnector.Design.Web.UI.SAP.Models.SearchWizard, SelleZo.Sequence.SAPConnector.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="SearchPage" runat="server"><ContentTemplate><asp:PlaceHolder ID="SearchTypePlaceHolder" runat="server" /><asp:DropDownList ID="SearchTypeDropDownList" runat="server" /><asp:Button ID="SearchButton" runat="server" /><asp:GridView ID="SearchResultGridView" runat="server" /><asp:Panel ID="SearchResultContainer" runat="server" /><asp:Button ID="Ok" runat="server" /><asp:TextBox ID="SearchTextBox" runat="server" /><asp:Button ID="Cancel" runat="server" /><asp:Panel ID="SearchPanel" runat="server" /><asp:Panel ID="QuerySearchPanel" runat="server" /><asp:Panel ID="CubeSearchPanel" runat="server" /><asp:Label ID="SearchLabel" runat="server" /><asp:RadioButtonList ID="WorkSpaceRadioButtonList" runat="server" /><asp:TextBox ID="QuerySearchTextBox" runat="server" /><asp:TextBox ID="QueryUserGroupSearchTextBox" runat="server" /><asp:RadioButtonList ID="CubeOptionRadioButtonList" runat="server" /><asp:TextBox ID="CubeSearchTextBox" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
