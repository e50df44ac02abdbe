<%@ WebHandler Language="C#" Class="SelleZo.Sequence.UXStudio.DataModel.UIGeneratorImageHandler, SelleZo.Sequence.UXStudio" %>
