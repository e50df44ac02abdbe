<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Messaging.MessageTemplateEditor, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="WorkflowCodeExpressionBuilder" Src="~/Web/UI/Expressions/WorkflowCodeExpressionBuilder.ascx" %>
<asp:Label ID="NameLabel" runat="server" />
<asp:TextBox ID="NameTextBox" runat="server" />
<asp:RequiredFieldValidator ID="NameRequiredFieldValidator" ControlToValidate="NameTextBox" runat="server" />
<asp:Label ID="CultureLabel" runat="server" />
<asp:DropDownList ID="CultureDropDownList" AutoPostBack="true" OnSelectedIndexChanged="OnCultureDropDownListSelectedIndexChanged" runat="server" />
<asp:Label ID="TemplateLabel" runat="server" />
<uc:WorkflowCodeExpressionBuilder ID="ExpressionBuilder" OnRetrieveRuntime="OnExpressionBuilderRetrieveRuntime" runat="server" />
<asp:PlaceHolder ID="WorkflowCodeExpressionBuilderPlaceHolder" runat="server" />
