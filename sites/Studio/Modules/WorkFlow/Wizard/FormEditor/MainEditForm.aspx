<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor.MainEditForm, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<div id="titleForm" runat="server"></div>
<asp:Literal ID="ScriptsLiteral" runat="server" />
<rad:RadWindowManager ID="ModalWindowManager" runat="server" />
</form>
</body>
</html>
