<%@ Control Language="C#" Inherits="SelleZo.Sequence.DataStreams.Design.Views.Visuals.VisualFormatGrid, SelleZo.Sequence.DataStreams.Design" %>
<%@ Register TagPrefix="uc" TagName="VisualFormatAdvanced" Src="~/Web/UI/Analytics/Views/Visuals/VisualFormatAdvanced.ascx" %>
<%@ Register TagPrefix="uc" TagName="VisualPreviewView" Src="~/Web/UI/Analytics/Views/Visuals/VisualPreviewView.ascx" %>
<asp:Panel ID="AdvancedFormatterPanel" runat="server" />
<uc:VisualFormatAdvanced ID="AdvancedFormatControl" runat="server" />
<uc:VisualPreviewView ID="VisualPreview" runat="server" />
