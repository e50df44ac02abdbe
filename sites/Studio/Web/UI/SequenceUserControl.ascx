<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.SequenceUserControl, SelleZo.Sequence.Design" %>
