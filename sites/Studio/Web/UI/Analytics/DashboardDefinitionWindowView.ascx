<%@ Control Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.DashboardDefinitionWindowView, SelleZo.Sequence.Analytics.Design" %>
<%@ Register TagPrefix="shell" Namespace="SelleZo.Sequence.Design.Web.UI.Shell" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="DashboardEditorForm" Src="~/Web/UI/Analytics/DashboardEditorForm.ascx" %>
<shell:ApplicationWindow ID="ApplicationWindow" runat="server">
<Windows>
<shell:DocumentWindow ID="DashboardWindow" runat="server"><Content><uc:DashboardEditorForm ID="DashboardEditor" runat="server" /></Content></shell:DocumentWindow>
</Windows>
</shell:ApplicationWindow>
