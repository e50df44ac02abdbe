<%@ Control Language="C#" Inherits="SelleZo.Sequence.AppStudio.ActivityToolbox, SelleZo.Sequence.AppStudio" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<sd:Toolbox ID="SequenceWorkflowDesigner" runat="server" OnToolboxTabCreating="ToolboxTabCreating" />
