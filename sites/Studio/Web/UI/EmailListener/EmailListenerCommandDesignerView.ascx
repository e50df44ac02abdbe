<%@ Control Language="C#" Inherits="SelleZo.Sequence.Jobs.Listeners.Email.Design.Web.UI.EmailListenerCommandDesignerView, SelleZo.Sequence.Jobs.Listeners.Email.Design" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<asp:DropDownList ID="EmailProtocolDropDownList" runat="server" />
<asp:RequiredFieldValidator ID="EmailProtocolRequiredFieldValidator" runat="server" />
<asp:Panel ID="EmailServerPanel" runat="server" />
<asp:TextBox ID="EmailServerTextBox" runat="server" />
<asp:RequiredFieldValidator ID="EmailServerRequiredFieldValidator" runat="server" />
<asp:DropDownList ID="SslModeDropDownList" runat="server" />
<sf:NumericTextBox ID="PortTextBox" runat="server" />
<asp:RequiredFieldValidator ID="PortRequiredFieldValidator" runat="server" />
<asp:Panel ID="CredentialPanel" runat="server" />
<asp:TextBox ID="CredentialNameTextBox" runat="server" />
<asp:Button ID="CredentialNameButton" runat="server" />
<asp:RequiredFieldValidator ID="CredentialNameRequiredFieldValidator" runat="server" />
<asp:Panel ID="SMTPAddressPanel" runat="server" />
<asp:Label ID="SmtpAddressLabel" runat="server" />
<asp:TextBox ID="SmtpAddressTextBox" runat="server" />
<asp:RequiredFieldValidator ID="SmtpAddressRequiredFieldValidator" runat="server" />
<div id="ActionAndFolderDiv" runat="server"></div>
<asp:Panel ID="MessageActionPanel" runat="server" />
<asp:Label ID="ActionLabel" runat="server" />
<asp:Label ID="ActionDescriptionLabel" runat="server" />
<asp:RadioButtonList ID="ActionRadioButonList" runat="server" />
<asp:Panel ID="FolderPanel" runat="server" />
<asp:Label ID="FolderLabel" runat="server" />
<asp:TextBox ID="FolderTextBox" runat="server" />
<asp:RequiredFieldValidator ID="FolderRequiredFieldValidator" runat="server" />
<asp:Label ID="MoveTargetFolderLabel" runat="server" />
<asp:TextBox ID="MoveTargetFolderTextBox" runat="server" />
<asp:RequiredFieldValidator ID="MoveTargetFolderRequiredFieldValidator" runat="server" />
<asp:CustomValidator ID="FolderTargetFolderComapreValidator" runat="server" />
<asp:Panel ID="DownloadAttachmentsCheckBoxPanel" runat="server" />
<asp:CheckBox ID="DownloadAttachmentsCheckBox" runat="server" />
<asp:Panel ID="SaveMailAsAttachmentCheckBoxPanel" runat="server" />
<asp:CheckBox ID="SaveMailAsAttachmentCheckBox" runat="server" />
<asp:Panel ID="TestCommandButtonPanel" runat="server" />
