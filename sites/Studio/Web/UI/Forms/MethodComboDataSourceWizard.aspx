<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Forms.MethodComboDataSourceWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="MethodDataSourceEditor" Src="~/Web/UI/Dynamic/MethodDataSourceEditor.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<uc:MethodDataSourceEditor ID="DsEditor" runat="server" />
</form>
</body>
</html>
