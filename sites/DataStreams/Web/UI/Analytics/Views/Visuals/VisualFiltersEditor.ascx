<%@ Control Language="C#" Inherits="SelleZo.Sequence.DataStreams.Design.Views.Visuals.VisualFiltersEditor, SelleZo.Sequence.DataStreams.Design" %>
<%@ Register TagPrefix="uc" TagName="VisualServiceFiltersEditor" Src="~/Web/UI/Analytics/Views/Visuals/VisualServiceFiltersEditor.ascx" %>
<%@ Register TagPrefix="uc" TagName="VisualTableFiltersEditor" Src="~/Web/UI/Analytics/Views/Visuals/VisualTableFiltersEditor.ascx" %>
<uc:VisualServiceFiltersEditor ID="VisualServiceFiltersEditor" runat="server" />
<uc:VisualTableFiltersEditor ID="VisualTableFiltersEditor" runat="server" />
