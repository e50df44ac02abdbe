<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Security.BaseRoleAssignmentsControl, SelleZo.Sequence.Design" %>
