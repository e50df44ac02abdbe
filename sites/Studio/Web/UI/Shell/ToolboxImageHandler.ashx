<%@ WebHandler Language="C#" Class="SelleZo.Sequence.Design.Web.UI.Shell.ToolboxImageHandler, SelleZo.Sequence.Design" %>
