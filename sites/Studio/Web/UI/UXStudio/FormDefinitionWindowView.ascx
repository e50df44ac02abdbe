<%@ Control Language="C#" Inherits="SelleZo.Sequence.UXStudio.FormDefinitionWindowView, SelleZo.Sequence.UXStudio" %>
<%@ Register TagPrefix="shell" Namespace="SelleZo.Sequence.Design.Web.UI.Shell" Assembly="SelleZo.Sequence.Design" %>
<shell:ApplicationWindow ID="ApplicationWindow" runat="server" />
<shell:DocumentWindow ID="DocumentWindow1" runat="server" />
