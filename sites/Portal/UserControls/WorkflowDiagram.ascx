<%@ Control Language="C#" Inherits="SelleZo.Sequence.Runtime.Web.UI.UserControls.WorkflowDiagram, SelleZo.Sequence.Runtime.Web.UI" %>
