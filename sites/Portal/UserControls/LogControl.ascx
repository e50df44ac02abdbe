<%@ Control Language="C#" Inherits="SelleZo.Sequence.Runtime.Web.UI.UserControls.LogControl, SelleZo.Sequence.Runtime.Web.UI" %>
