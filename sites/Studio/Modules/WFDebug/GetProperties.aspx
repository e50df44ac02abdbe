<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WFDebug.GetProperties, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="Form1" runat="server">
<asp:ScriptManager ID="pageScriptManager" runat="server" OnAsyncPostBackError="OnAsyncPostBackError" />
<div id="Properties" runat="server">
<sd:PropertyGrid ID="debuggingPropertyGrid" runat="server" IsReadOnly="true" OnRetrieveSelectedObject="debuggingPropertyGrid_RetrieveSelectedObject" />
</div>
</form>
</body>
</html>
