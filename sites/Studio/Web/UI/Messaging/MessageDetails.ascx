<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Messaging.MessageDetails, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sq" Namespace="SelleZo.Sequence.Client.Web.UI.Controls" Assembly="SelleZo.Sequence.Client.Web.UI" %>
<asp:UpdatePanel ID="detailsUpdatePanel" runat="server" />
<asp:TextBox ID="subjectTextBox" runat="server" />
<asp:Button ID="subjectExpressionButton" runat="server" />
<asp:Button ID="messageExpressionButton" runat="server" />
<asp:DropDownList ID="formatMessageDropDown" runat="server" />
<sq:Editor ID="MessageBodyEditorEx" runat="server" />
<asp:DropDownList ID="MessageTemplates" runat="server" />
<asp:CheckBox ID="useTemplateCheckBox" runat="server" />
<asp:CheckBox ID="calculatePerRecipientCheckBox" runat="server" />
