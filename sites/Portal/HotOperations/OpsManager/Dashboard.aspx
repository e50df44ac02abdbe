<%@ Page Language="C#" Inherits="SelleZo.Sequence.HotOperations.Web.OpsManager.Dashboard, SelleZo.Sequence.HotOperations.Web" %>
