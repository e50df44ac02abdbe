<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Stages.Tables.UpdateWorkflowStages, SelleZo.Sequence.Design" MasterPageFile="~/Web/UI/Tables/TableUpdatePage.master" %>
<%@ Register TagPrefix="uc" TagName="WorkflowStageSetItemsEditor" Src="~/Web/UI/WorkflowStageSetItemsEditor.ascx" %>
<asp:Content ContentPlaceHolderID="titleHolder" runat="server">
<asp:Label ID="TableName" runat="server" />
<div id="stageContainer" runat="server"></div>
<uc:WorkflowStageSetItemsEditor ID="WorkflowStagesEditorControl" runat="server" />
</asp:Content>
