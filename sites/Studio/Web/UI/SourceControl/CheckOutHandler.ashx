<%@ WebHandler Language="C#" Class="SelleZo.Sequence.Design.Web.UI.SourceControl.CheckOutHandler, SelleZo.Sequence.Design" %>
