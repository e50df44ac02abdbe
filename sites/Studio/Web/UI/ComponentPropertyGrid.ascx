<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.ComponentPropertyGrid, SelleZo.Sequence.Design" %>
