<%@ WebService Language="C#" Class="SelleZo.Sequence.Studio.Modules.WFDebug.WorkflowDebuggerService, SelleZo.Sequence.Studio" %>
