<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.ActivityDesignerView, SelleZo.Sequence.Design" %>
