<%@ Control Language="C#" Inherits="SelleZo.Sequence.UXStudio.Views.AspUrl.AspUrlFormViewTemplateWindowView, SelleZo.Sequence.UXStudio" %>
<%@ Register TagPrefix="shell" Namespace="SelleZo.Sequence.Design.Web.UI.Shell" Assembly="SelleZo.Sequence.Design" %>
<shell:ApplicationWindow ID="ApplicationWindow" runat="server" />
<shell:DocumentWindow ID="DocumentWindow" runat="server" />
