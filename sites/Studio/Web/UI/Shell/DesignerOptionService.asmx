<%@ WebService Language="C#" Class="SelleZo.Sequence.Design.Web.UI.Shell.DesignerOptionService, SelleZo.Sequence.Design" %>
