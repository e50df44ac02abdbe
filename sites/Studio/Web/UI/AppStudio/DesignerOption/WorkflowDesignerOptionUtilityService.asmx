<%@ WebService Language="C#" Class="SelleZo.Sequence.AppStudio.DesignerOption.WorkflowDesignerOptionUtilityService, SelleZo.Sequence.AppStudio" %>
