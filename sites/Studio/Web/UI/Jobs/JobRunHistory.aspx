<%@ Page Language="C#" Inherits="SelleZo.Sequence.Jobs.Design.Web.UI.JobRunHistory, SelleZo.Sequence.Jobs.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<html>
<head runat="server"></head>
<body id="PageBody" runat="server">
<form id="form1" runat="server">
<rad:RadGrid ID="JobRunHistoryGrid" runat="server" />
<asp:ScriptManager ID="PageScriptManager" runat="server" />
<asp:Literal ID="PageTitleLiteral" runat="server" />
<asp:Literal ID="JobNameLiteral" runat="server" />
<asp:PlaceHolder ID="JobStatusPlaceHolder" runat="server" />
<asp:Literal ID="StateLiteral" runat="server" />
<asp:Image ID="StatusLoadingImage" runat="server" />
<asp:Literal ID="NextRunTimeLiteral" runat="server" />
<asp:Literal ID="HistoryLiteral" runat="server" />
<sf:AjaxLoadingPanel ID="JobRunHistoryGridLoadingPanel" runat="server" />
<sf:DataSource ID="JobRunHistoryGridDataSource" runat="server" />
</form>
</body>
</html>
