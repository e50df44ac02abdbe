<%@ Control Language="C#" Inherits="SelleZo.Sequence.HotOperations.Design.Web.UI.Plans.PlanEditor, SelleZo.Sequence.HotOperations.Design" %>
<%@ Register TagPrefix="uc" TagName="AllocationRulesEditor" Src="~/Web/UI/HotOperations/Plans/AllocationRulesEditor.ascx" %>
<uc:AllocationRulesEditor ID="AllocationEditor" runat="server" />
