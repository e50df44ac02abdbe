<%@ Page Language="C#" Inherits="SelleZo.Sequence.HotOperations.Web.OpsManager.AllocationBoard, SelleZo.Sequence.HotOperations.Web" %>
