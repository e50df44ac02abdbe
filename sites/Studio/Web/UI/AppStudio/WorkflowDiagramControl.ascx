<%@ Control Language="C#" Inherits="SelleZo.Sequence.AppStudio.WorkflowDiagramControl, SelleZo.Sequence.AppStudio" %>
