<%@ Control Language="C#" Inherits="SelleZo.Sequence.UXStudio.Views.AspMarkup.AspMarkupFormViewTemplateWindowView, SelleZo.Sequence.UXStudio" %>
<%@ Register TagPrefix="shell" Namespace="SelleZo.Sequence.Design.Web.UI.Shell" Assembly="SelleZo.Sequence.Design" %>
<shell:ApplicationWindow ID="ApplicationWindow" runat="server" />
<shell:FrameWindow ID="FrameWindow" runat="server" />
