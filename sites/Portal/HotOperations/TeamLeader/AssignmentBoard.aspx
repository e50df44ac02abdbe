<%@ Page Language="C#" Inherits="SelleZo.Sequence.HotOperations.Web.TeamLeader.AssignmentBoard, SelleZo.Sequence.HotOperations.Web" %>
