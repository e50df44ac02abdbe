<%@ WebService Language="C#" Class="SelleZo.Sequence.UXStudio.DesignerOption.FormDesignerOptionUtilityService, SelleZo.Sequence.UXStudio" %>
