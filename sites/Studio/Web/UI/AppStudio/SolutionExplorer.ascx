<%@ Control Language="C#" Inherits="SelleZo.Sequence.AppStudio.SolutionExplorer, SelleZo.Sequence.AppStudio" %>
<table id="menuTable" runat="server"></table>
<asp:UpdatePanel ID="UpdatePaneTree" runat="server" />
<asp:TreeView ID="solutionTreeView" runat="server" />
<div id="myMenu" runat="server"></div>
