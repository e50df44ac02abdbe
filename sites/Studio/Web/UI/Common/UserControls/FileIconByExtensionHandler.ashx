<%@ WebHandler Language="C#" Class="SelleZo.Sequence.Design.Web.UI.Common.UserControls.FileIconByExtensionHandler, SelleZo.Sequence.Design" %>
