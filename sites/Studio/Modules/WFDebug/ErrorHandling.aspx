<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WFDebug.ErrorHandling, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<%@ Register TagPrefix="sx" Namespace="SelleZo.Sequence.Web.UI" Assembly="SelleZo.Sequence.Extensions" %>
<html>
<head id="Head1" runat="server"><title id="titlePage" runat="server"></title></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" OnAsyncPostBackError="Unnamed_AsyncPostBackError" />
<rad:RadGrid ID="instancesGridView" runat="server" DataSourceID="dsInstances" OnItemDataBound="instancesGridView_ItemDataBound" OnItemCommand="instancesGridView_ItemCommand" OnSortCommand="instancesGridView_SortCommand" OnPageIndexChanged="instancesGridView_PageIndexChanged"><MasterTableView DataKeyNames="fldId" AllowSorting="true" /></rad:RadGrid>
<sx:DataManagerControlProxy ID="dataManager" runat="server" />
<sd:HelpLinkButton ID="helpLinkButton" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server" />
<rad:RadComboBox ID="viewTypeDropDown" runat="server" AutoPostBack="true" OnSelectedIndexChanged="viewTypeDropDown_SelectedIndexChanged" />
<rad:RadNumericTextBox ID="instanceIdTextBox" runat="server" />
<sf:ComboBox ID="workflowSpaceDropDown" runat="server" />
<sf:DataSource ID="dsWorkflowSpaces" runat="server" />
<rad:RadDatePicker ID="CreatedFrom" runat="server" />
<rad:RadDatePicker ID="CreatedTo" runat="server" />
<rad:RadDatePicker ID="UpdatedFrom" runat="server" />
<rad:RadDatePicker ID="UpdatedTo" runat="server" />
<asp:LinkButton ID="btnReset" runat="server" OnClick="btnReset_Click" />
<asp:Button ID="btnFilter" runat="server" OnClick="btnFilter_Click" />
<asp:CompareValidator ID="CreatedFromValidator" ControlToValidate="CreatedFrom" runat="server" />
<asp:CompareValidator ID="CreatedToValidator" ControlToValidate="CreatedTo" runat="server" />
<asp:CompareValidator ID="UpdatedFromValidator" ControlToValidate="UpdatedFrom" runat="server" />
<asp:CompareValidator ID="UpdatedToValidator" ControlToValidate="UpdatedTo" runat="server" />
<asp:LinkButton ID="imgRetry" runat="server" OnClick="imgRetry_Click" />
<asp:LinkButton ID="imgResume" runat="server" OnClick="imgResume_Click" />
<asp:LinkButton ID="imgDelete" runat="server" OnClick="imgDelete_Click" />
<asp:LinkButton ID="imgAbort" runat="server" OnClick="imgAbort_Click" />
<asp:LinkButton ID="imgEvent" runat="server" />
<asp:UpdatePanel ID="updatePanel" runat="server" />
<asp:ObjectDataSource ID="dsInstances" runat="server" />
<input type="hidden" id="instancesListHidden" runat="server" />
</form>
</body>
</html>
