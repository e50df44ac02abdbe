<%@ Page Language="C#" Inherits="SelleZo.Sequence.HotOperations.Web.OpsManager.CasesList, SelleZo.Sequence.HotOperations.Web" %>
