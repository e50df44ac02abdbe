<%@ Control Language="C#" Inherits="SelleZo.Sequence.UXStudio.Views.AspMarkup.MarkupPropertyGrid, SelleZo.Sequence.UXStudio" %>
