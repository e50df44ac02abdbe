<%@ Control Language="C#" Inherits="SelleZo.Sequence.DataStreams.Design.Views.Visuals.VisualFormat, SelleZo.Sequence.DataStreams.Design" %>
<asp:PlaceHolder ID="VisualFormatterEditorPlaceHolder" runat="server" />
