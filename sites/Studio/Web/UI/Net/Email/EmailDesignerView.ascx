<%@ Control Language="C#" Inherits="SelleZo.Sequence.Net.Email.Design.Web.UI.EmailDesignerView, SelleZo.Sequence.Net.Email.Design" %>
