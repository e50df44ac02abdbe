<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.SolutionDesignerView, SelleZo.Sequence.Design" %>
