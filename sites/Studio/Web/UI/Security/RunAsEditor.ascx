<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Security.RunAsEditor, SelleZo.Sequence.Design" %>
<asp:PlaceHolder ID="PlaceHolder" runat="server" />
