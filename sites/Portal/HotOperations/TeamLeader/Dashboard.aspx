<%@ Page Language="C#" Inherits="SelleZo.Sequence.HotOperations.Web.TeamLeader.Dashboard, SelleZo.Sequence.HotOperations.Web" %>
