<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.SolutionListDashboard, SelleZo.Sequence.Studio" MasterPageFile="~/ListDashboard.Master" %>
<%@ Register TagPrefix="uc" TagName="ListDashboard" Src="~/Administration/ListDashboard.ascx" %>
<asp:Content ContentPlaceHolderID="hc" runat="server">
<div id="addSolution" runat="server"></div>
<asp:LinkButton ID="deleteSelectedItems" runat="server" />
<div id="deleteSelectedItemsDiv" runat="server"></div>
<div id="deleteItems" runat="server"></div>
<input type="text" id="searchTextBox" runat="server" />
<uc:ListDashboard ID="ListDashboard" runat="server" />
</asp:Content>
