<%@ Control Language="C#" Inherits="SelleZo.Sequence.AppStudio.Diagrams.WorkflowDiagrams, SelleZo.Sequence.AppStudio" %>
