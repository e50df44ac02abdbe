<%@ WebService Language="C#" Class="SelleZo.Sequence.Analytics.Design.Publishing.PublishOptions.PublishDesignerOptionUtilityService, SelleZo.Sequence.Analytics.Design" %>
