<%@ WebService Language="C#" Class="SelleZo.Sequence.AppStudio.WorkflowBuilderService, SelleZo.Sequence.AppStudio" %>
