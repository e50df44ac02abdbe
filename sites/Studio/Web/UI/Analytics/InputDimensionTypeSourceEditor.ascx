<%@ Control Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.InputDimensionTypeSourceEditor, SelleZo.Sequence.Analytics.Design" %>
