<%@ Control Language="C#" Inherits="SelleZo.Sequence.DataStreams.Design.Views.Visuals.VisualFilters, SelleZo.Sequence.DataStreams.Design" %>
<asp:PlaceHolder ID="VisualServiceFiltersEditorPlaceHolder" runat="server" />
<asp:PlaceHolder ID="VisualTableFiltersEditorPlaceHolder" runat="server" />
