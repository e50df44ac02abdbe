<%@ Control Language="C#" Inherits="SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource.Parameters.ParameterEditor, SelleZo.Sequence.UXStudio" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="uxp" Namespace="SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource.Parameters" Assembly="SelleZo.Sequence.UXStudio" %>
<asp:Label ID="ParameterNameLabel" runat="server" />
<asp:TextBox ID="ParameterNameTextBox" runat="server" AutoPostBack="true" OnTextChanged="OnParameterNameTextBoxTextChanged" />
<asp:Label ID="ParametersTypeLabel" runat="server" />
<rad:RadComboBox ID="ParametersTypeComboBox" runat="server" DataSourceID="ParametersDataSource" DataTextField="Name" DataValueField="Type" AutoPostBack="true" OnSelectedIndexChanged="OnParametersTypeComboBoxSelectedIndexChanged" />
<asp:XmlDataSource ID="ParametersDataSource" runat="server" XPath="ParameterTypes/ParameterType" />
<asp:Panel ID="ParameterEditorPanel" runat="server">
<uxp:StaticParameterEditor ID="StaticParameterEditor" runat="server" />
<uxp:ProfileParameterEditor ID="ProfileParameterEditor" runat="server" />
<uxp:CookieParameterEditor ID="CookieParameterEditor" runat="server" />
<uxp:FormParameterEditor ID="FormParameterEditor" runat="server" />
<uxp:QueryStringParameterEditor ID="QueryStringParameterEditor" runat="server" />
<uxp:SessionParameterEditor ID="SessionParameterEditor" runat="server" />
<uxp:ControlParameterEditor ID="ControlParameterEditor" runat="server" />
<uxp:ExpressionParameterEditor ID="ExpressionParameterEditor" runat="server" />
<uxp:TemplateControlParameterEditor ID="TemplateControlParameterEditor" runat="server" />
</asp:Panel>
