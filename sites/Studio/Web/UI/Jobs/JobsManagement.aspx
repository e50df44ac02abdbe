<%@ Page Language="C#" Inherits="SelleZo.Sequence.Jobs.Design.Web.UI.JobsManagement, SelleZo.Sequence.Jobs.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<html>
<head runat="server"></head>
<body id="body" runat="server">
<form id="form1" runat="server">
<rad:RadScriptManager ID="RadScriptManager2" runat="server" />
<asp:Label ID="tableNameLabel" runat="server" />
<asp:Label ID="JobsHostLabel" runat="server" />
<sf:ComboBox ID="jobsHostComboBox" runat="server" />
<asp:LinkButton ID="RefreshGridLinkButton" runat="server" />
<div id="MainContainer" runat="server"><asp:UpdatePanel ID="JobsDefinitionUpdatePanel" runat="server"><ContentTemplate><rad:RadGrid ID="JobsDefinitionRadGrid" runat="server" /><asp:Label ID="MessagesLabel" runat="server" /></ContentTemplate></asp:UpdatePanel></div>
<rad:RadWindow ID="JobsHistoryRadWindow" runat="server" />
<sf:Button ID="addButton" runat="server" />
<asp:UpdateProgress ID="UpdateProgress1" runat="server" />
</form>
</body>
</html>
