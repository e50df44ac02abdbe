<%@ Page Language="C#" Inherits="SelleZo.Sequence.AppStudio.Default, SelleZo.Sequence.AppStudio" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="shell" Namespace="SelleZo.Sequence.Design.Web.UI.Shell" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="ActivityToolbox" Src="~/Web/UI/AppStudio/ActivityToolbox.ascx" %>
<%@ Register TagPrefix="uc" TagName="WorkflowDiagrams" Src="~/Web/UI/AppStudio/Diagrams/WorkflowDiagrams.ascx" %>
<%@ Register TagPrefix="uc" TagName="WorkflowPropertiesGrid" Src="~/Web/UI/AppStudio/WorkflowPropertiesGrid.ascx" %>
<html>
<head runat="server"></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="PageScriptManager" runat="server" />
<rad:RadWindowManager ID="ModalWindowManager" runat="server" />
<shell:ApplicationWindow ID="ApplicationWindow" runat="server">
<Windows>
<shell:ToolWindow ID="ActivitiesWindow" runat="server" Dock="Left"><Content><uc:ActivityToolbox ID="ActivityToolbox" runat="server" OnPreRender="OnActivityToolboxPreRender" /></Content></shell:ToolWindow>
<shell:DocumentWindow ID="DiagramWindow" runat="server"><Content><uc:WorkflowDiagrams ID="WorkflowDiagrams" runat="server" OnPreRender="OnWorkflowDiagramsPreRender" /></Content></shell:DocumentWindow>
<shell:ToolWindow ID="PropertiesWindow" runat="server" Dock="Right"><Content><uc:WorkflowPropertiesGrid ID="WorkflowPropertiesGrid" runat="server" OnPreRender="OnWorfklowPropertiesGridPreRender" /></Content></shell:ToolWindow>
</Windows>
</shell:ApplicationWindow>
</form>
</body>
</html>
