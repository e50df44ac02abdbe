<%@ Control Language="C#" Inherits="SelleZo.Sequence.Jobs.Design.Web.UI.JobDefinitionTriggerEditor, SelleZo.Sequence.Jobs.Design" %>
