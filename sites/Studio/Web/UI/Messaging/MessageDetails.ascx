<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Messaging.MessageDetails, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sq" Namespace="SelleZo.Sequence.Client.Web.UI.Controls" Assembly="SelleZo.Sequence.Client.Web.UI" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<asp:UpdatePanel ID="detailsUpdatePanel" runat="server" />
<asp:TextBox ID="subjectTextBox" runat="server" />
<asp:Button ID="subjectExpressionButton" runat="server" />
<asp:Button ID="messageExpressionButton" runat="server" />
<asp:DropDownList ID="formatMessageDropDown" AutoPostBack="true" OnSelectedIndexChanged="OnFormatMessageChanged" runat="server"><asp:ListItem Value="1" Text="HTML" /><asp:ListItem Value="2" Text="Plain text" /><asp:ListItem Value="3" Text="HTML source" /></asp:DropDownList>
<sq:Editor ID="MessageBodyEditorEx" runat="server" />
<sf:DataSource ID="MessageTemplatesDataSource" QueryName="MessageTemplates" OnContextCreating="OnDataSourceContextCreating" runat="server" />
<asp:DropDownList ID="MessageTemplates" DataSourceID="MessageTemplatesDataSource" DataTextField="Name" DataValueField="Id" OnDataBound="OnMessageTemplatesDataBound" OnSelectedIndexChanged="OnMessageTemplatesSelectedIndexChanged" runat="server" />
<asp:CheckBox ID="useTemplateCheckBox" OnCheckedChanged="OnUseTemplateChanged" runat="server" />
<asp:CheckBox ID="calculatePerRecipientCheckBox" OnCheckedChanged="OncalculatePerRecipientCheckBoxCheckedChanged" runat="server" />
