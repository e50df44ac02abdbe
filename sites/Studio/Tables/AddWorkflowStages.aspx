<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.AddWorkflowStages, SelleZo.Sequence.Studio" MasterPageFile="~/Tables/TableAddPage.Master" %>
<%@ Register TagPrefix="uc" TagName="WorkflowStageSetItemsEditor" Src="~/Web/UI/WorkflowStageSetItemsEditor.ascx" %>
<asp:Content ContentPlaceHolderID="titleHolder" runat="server">
<asp:Label ID="TableName" runat="server" />
<div id="stageContainer" runat="server"></div>
<uc:WorkflowStageSetItemsEditor ID="WorkflowStagesEditorControl" runat="server" />
</asp:Content>
