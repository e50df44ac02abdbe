<%@ Page Language="C#" Inherits="SelleZo.Sequence.HotOperations.Web.TeamLeader.TasksList, SelleZo.Sequence.HotOperations.Web" %>
