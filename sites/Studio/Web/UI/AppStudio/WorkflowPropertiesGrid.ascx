<%@ Control Language="C#" Inherits="SelleZo.Sequence.AppStudio.WorkflowPropertiesGrid, SelleZo.Sequence.AppStudio" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<sd:PropertyGrid ID="PropertyGridControl" runat="server" />
