<%@ WebHandler Language="C#" Class="SelleZo.Sequence.Design.Web.UI.SourceControl.CheckInHandler, SelleZo.Sequence.Design" %>
