<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Common.UserControls.Ribbon, SelleZo.Sequence.Design" %>
