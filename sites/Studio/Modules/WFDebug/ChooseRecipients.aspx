<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WFDebug.ChooseRecipients, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="sq" Namespace="SelleZo.Sequence.Client.Web.UI.Controls" Assembly="SelleZo.Sequence.Client.Web.UI" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager runat="server" />
<asp:Image ID="HeaderImage" runat="server" />
<asp:Label ID="WindowTitleLabel" runat="server" />
<asp:Panel ID="ChooseRecipientsContent" runat="server" />
<asp:UpdatePanel ID="UpdatePanel" runat="server" />
<sq:RecipientPicker ID="RecipientPicker" runat="server" />
<asp:UpdatePanel ID="RecipientsFieldUpdatePanel" runat="server" />
<asp:HiddenField ID="RecHidden" runat="server" />
<asp:Button ID="SaveAndCloseButton" runat="server" OnClick="SaveAndCloseButton_Click" />
<asp:UpdateProgress ID="UpdateProgress1" runat="server" />
</form>
</body>
</html>
