<%@ Control Language="C#" Inherits="SelleZo.Sequence.UXStudio.Views.AspMarkup.FormEditor, SelleZo.Sequence.UXStudio" %>
