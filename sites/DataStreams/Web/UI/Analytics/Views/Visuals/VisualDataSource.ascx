<%@ Control Language="C#" Inherits="SelleZo.Sequence.DataStreams.Design.Views.Visuals.VisualDataSource, SelleZo.Sequence.DataStreams.Design" %>
<asp:PlaceHolder ID="VisualTranslatorEditorPlaceHolder" runat="server" />
