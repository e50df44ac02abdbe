<%@ Control Language="C#" Inherits="SelleZo.Sequence.DataStreams.Design.Views.Visuals.VisualKPI, SelleZo.Sequence.DataStreams.Design" %>
<%@ Register TagPrefix="uc" TagName="VisualPreviewView" Src="~/Web/UI/Analytics/Views/Visuals/VisualPreviewView.ascx" %>
<asp:Button ID="AddButton" runat="server" />
<asp:Button ID="EditButton" runat="server" />
<asp:HiddenField ID="NewVisualKPIHiddenField" runat="server" />
<asp:ListBox ID="Kpis" runat="server" />
<uc:VisualPreviewView ID="VisualPreview" runat="server" />
