<%@ Control Language="C#" Inherits="SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource.WhereFieldSelector, SelleZo.Sequence.UXStudio" %>
