<%@ Page Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.Default, SelleZo.Sequence.Analytics.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager runat="server" />
<asp:PlaceHolder ID="WindowPlaceHolder" runat="server" />
<asp:UpdatePanel ID="EntityDataModelUpdatePanel" runat="server" />
<asp:HiddenField ID="EntityDataModelHidden" runat="server" OnValueChanged="OnEntityDataModelHiddenValueChanged" />
<sd:ValidationSummary ID="ValidationSummary" runat="server" />
</form>
</body>
</html>
