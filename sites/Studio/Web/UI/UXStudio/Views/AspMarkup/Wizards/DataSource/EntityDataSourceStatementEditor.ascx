<%@ Control Language="C#" Inherits="SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource.EntityDataSourceStatementEditor, SelleZo.Sequence.UXStudio" %>
<%@ Register TagPrefix="uc" TagName="ParametersList" Src="~/Web/UI/UXStudio/Views/AspMarkup/Wizards/DataSource/ParametersList.ascx" %>
<asp:CheckBox ID="AutoGenerateCheckBox" runat="server" AutoPostBack="true" OnCheckedChanged="OnAutoGenerateCheckBoxCheckedChanged" />
<asp:Label ID="ExpressionLabel" runat="server" />
<asp:UpdatePanel ID="ExpressionTextUpdatePanel" runat="server"><ContentTemplate><asp:TextBox ID="ExpressionTextBox" runat="server" OnTextChanged="OnExpressionTextBoxTextChanged" /></ContentTemplate></asp:UpdatePanel>
<uc:ParametersList ID="ParametersList" runat="server" />
