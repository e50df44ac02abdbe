<%@ Control Language="C#" Inherits="SelleZo.Sequence.Net.Email.Design.Web.UI.EmailAttachments, SelleZo.Sequence.Net.Email.Design" %>
<%@ Register TagPrefix="expr" Namespace="SelleZo.Sequence.Design.Web.UI.Expressions" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<sf:Grid ID="AttachmentsGrid" runat="server"><MasterTableView><Columns><rad:GridTemplateColumn><ItemTemplate><expr:ExpressionPickerTextBox ID="ExpressionTextbox" runat="server" /><asp:ImageButton ID="DeleteImageButton" runat="server" /></ItemTemplate></rad:GridTemplateColumn></Columns></MasterTableView></sf:Grid>
<asp:UpdatePanel ID="attachmentUpdatePanel" runat="server" />
<rad:RadButton ID="AddAttachmentButton" runat="server" />
<asp:CheckBox ID="CompressFileCheckBox" runat="server" />
<asp:TextBox ID="CompressedFileNameTextBox" runat="server" />
<asp:CustomValidator ID="FileNameRequiredValidator" runat="server" />
