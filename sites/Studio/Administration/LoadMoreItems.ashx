<%@ WebHandler Language="C#" Class="SelleZo.Sequence.Studio.Administration.LoadMoreItems, SelleZo.Sequence.Studio" %>
