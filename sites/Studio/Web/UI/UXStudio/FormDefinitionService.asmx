<%@ WebService Language="C#" Class="SelleZo.Sequence.UXStudio.FormDefinitionService, SelleZo.Sequence.UXStudio" %>
