<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Messaging.MessageAttachmentDataSourceWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="DynamicMethodMessageAttachmentEditor" Src="~/Web/UI/Messaging/DynamicMethodMessageAttachmentEditor.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<uc:DynamicMethodMessageAttachmentEditor ID="DsEditor" runat="server" />
</form>
</body>
</html>
