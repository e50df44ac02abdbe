<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Default, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="st" Namespace="SelleZo.Sequence.Studio.Controls" Assembly="SelleZo.Sequence.Studio" %>
<html>
<head runat="server"></head>
<body>
<form runat="server">
<rad:RadWindowManager ID="ModalWindowManager" runat="server" />
<asp:Panel ID="treePanel" runat="server">
<st:AdministrationTree ID="administrationTree" runat="server" />
</asp:Panel>
<asp:Panel ID="framePanel" runat="server">
<iframe id="administrationFrame" runat="server"></iframe>
</asp:Panel>
</form>
</body>
</html>
