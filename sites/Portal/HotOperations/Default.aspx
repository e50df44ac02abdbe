<%@ Page Language="C#" Inherits="SelleZo.Sequence.HotOperations.Web.Default, SelleZo.Sequence.HotOperations.Web" %>
