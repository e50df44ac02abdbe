<%@ Control Language="C#" Inherits="SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource.OrderByEditor, SelleZo.Sequence.UXStudio" %>
<%@ Register TagPrefix="uc" TagName="OrderByExpression" Src="~/Web/UI/UXStudio/Views/AspMarkup/Wizards/DataSource/OrderByExpression.ascx" %>
<asp:Label ID="OrderByHeaderLabel" runat="server" />
<asp:UpdatePanel ID="OrderByConfigurationFormUpdatePanel" runat="server"><ContentTemplate><uc:OrderByExpression ID="SortBySelector" runat="server" /><uc:OrderByExpression ID="ThenByFirstSelector" runat="server" /><uc:OrderByExpression ID="ThenBySecondSelector" runat="server" /></ContentTemplate></asp:UpdatePanel>
<asp:Label ID="OrderByExpressionLabel" runat="server" />
<asp:TextBox ID="OrderByExpressionTextBox" runat="server" />
