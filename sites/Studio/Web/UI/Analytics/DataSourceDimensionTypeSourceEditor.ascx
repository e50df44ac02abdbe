<%@ Control Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.DataSourceDimensionTypeSourceEditor, SelleZo.Sequence.Analytics.Design" %>
