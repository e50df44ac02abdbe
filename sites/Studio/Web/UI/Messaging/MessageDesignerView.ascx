<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Messaging.MessageDesignerView, SelleZo.Sequence.Design" %>
