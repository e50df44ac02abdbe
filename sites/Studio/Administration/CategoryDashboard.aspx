<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Administration.CategoryDashboard, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="st" Namespace="SelleZo.Sequence.Studio.Controls" Assembly="SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<rad:RadListView ID="categoryItemsListView" runat="server" />
<div id="mainBody" runat="server"></div>
<asp:Label ID="categoryNameLabel" runat="server" />
<asp:LinkButton ID="editCategoryNameImage" runat="server" />
<asp:LinkButton ID="closeEditCategoryNameImage" runat="server" />
<rad:RadTextBox ID="categoryNameTextBox" runat="server" />
<asp:CustomValidator ID="NewLengthValidator" runat="server" ControlToValidate="categoryNameTextBox" ErrorMessage="The name can have at most 255 characters." OnServerValidate="OnNewLengthValidatorServerValidate" />
<st:HelpLinkButton ID="helpLinkButton" runat="server" />
<asp:LinkButton ID="addProcessImage" runat="server" />
<div id="addProcessImageDiv" runat="server"></div>
<div id="addProcessImageSpan" runat="server"></div>
<asp:LinkButton ID="createNewProcess" runat="server" />
<div id="createNewProcessDiv" runat="server"></div>
<div id="createNewProcessSpan" runat="server"></div>
<asp:LinkButton ID="createChildCategoryNew" runat="server" />
<div id="createChildCategoryNewDiv" runat="server"></div>
<div id="createChildCategoryNewSpan" runat="server"></div>
<asp:LinkButton ID="deleteSelectedItems" runat="server" />
<div id="deleteSelectedItemsDiv" runat="server"></div>
<div id="deleteSelectedItemsSpan" runat="server"></div>
<input type="text" id="searchTextBox" runat="server" />
<asp:Button ID="searchButton" runat="server" />
<input type="button" id="loadMoreItemsBtn" runat="server" />
</form>
</body>
</html>
