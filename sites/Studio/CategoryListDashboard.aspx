<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.CategoryListDashboard, SelleZo.Sequence.Studio" MasterPageFile="~/ListDashboard.Master" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="uc" TagName="ListDashboard" Src="~/Administration/ListDashboard.ascx" %>
<asp:Content ContentPlaceHolderID="hc" runat="server">
<asp:LinkButton ID="editCategoryNameImage" runat="server" />
<asp:LinkButton ID="saveEditCategoryNameImage" runat="server" />
<rad:RadTextBox ID="categoryNameTextBox" runat="server" />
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
<uc:ListDashboard ID="ListDashboard" runat="server" />
</asp:Content>
