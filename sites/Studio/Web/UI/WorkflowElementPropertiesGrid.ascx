<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.WorkflowElementPropertiesGrid, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<asp:ScriptManager ID="PageScriptManager" runat="server" />
<sd:PropertyGrid ID="PropertyGridControl" runat="server" />
