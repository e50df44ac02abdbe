<%@ WebHandler Language="C#" Class="SelleZo.Sequence.Design.Web.UI.SourceControl.UndoCheckOutHandler, SelleZo.Sequence.Design" %>
