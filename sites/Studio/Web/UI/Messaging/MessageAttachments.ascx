<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Messaging.MessageAttachments, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<table>
<tr id="compressFileRow" runat="server"><td></td></tr>
</table>
<sd:GridView ID="attachmentGridView" OnRowCommand="OnAttachmentRowCommand" runat="server"><Columns><asp:TemplateField><ItemTemplate><asp:DropDownList ID="attachmentTypeDropDown" AutoPostBack="true" OnSelectedIndexChanged="OnAttachmentTypeChanged" runat="server"><asp:ListItem Value="1" Text="Expression" /><asp:ListItem Value="2" Text="Data source" /></asp:DropDownList><asp:TextBox ID="attachmentValueTextBox" runat="server" /><asp:Button ID="valueExpressionButton" runat="server" /><asp:ImageButton ID="deleteButton" AlternateText="Remove" CommandName="Remove" runat="server" /></ItemTemplate></asp:TemplateField></Columns></sd:GridView>
<asp:UpdatePanel ID="attachmentUpdatePanel" runat="server" />
<asp:LinkButton ID="addAttachmentButton" Text="Add attachment" OnClick="OnAddAttachmentClick" runat="server" />
<asp:CheckBox ID="compressFileCheckBox" runat="server" />
<asp:Label ID="Label1" runat="server" />
<asp:TextBox ID="compressedFileNameTextBox" runat="server" />
<asp:CustomValidator ID="FileNameRequiredValidator" runat="server" />
<input type="hidden" id="attValueHidden" runat="server" />
