<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WorkFlow.Monitoring_Module.ShowTitlesByLanguages, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="ShowTitleByLanguagePage" runat="server"><ContentTemplate><asp:DataGrid ID="dgData" runat="server" AutoGenerateColumns="false" AllowPaging="true" OnItemDataBound="dgData_ItemDataBound" OnPageIndexChanged="dgData_PageIndexChanged"><Columns><asp:BoundColumn DataField="fldId" Visible="false" /><asp:BoundColumn DataField="Languages" /><asp:BoundColumn DataField="Title" /><asp:BoundColumn DataField="Description" /><asp:BoundColumn DataField="codeLng" Visible="false" /><asp:TemplateColumn><ItemTemplate><asp:ImageButton ID="btnDelete" runat="server" /></ItemTemplate></asp:TemplateColumn></Columns></asp:DataGrid><asp:Button ID="BtnAddNew" runat="server" /><input type="hidden" id="txtMethod" runat="server" /><input type="hidden" id="hdTitle" runat="server" /><input type="hidden" id="hdDescription" runat="server" /><input type="hidden" id="txtLng" runat="server" /><asp:Button ID="btnClose" runat="server" OnClick="btnClose_Click" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
</form>
</body>
</html>
