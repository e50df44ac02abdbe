<%@ Page Language="C#" Inherits="SelleZo.Sequence.HotOperations.Web.TeamMember.TasksList, SelleZo.Sequence.HotOperations.Web" %>
