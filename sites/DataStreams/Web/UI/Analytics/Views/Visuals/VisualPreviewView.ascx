<%@ Control Language="C#" Inherits="SelleZo.Sequence.DataStreams.Design.Views.Visuals.VisualPreviewView, SelleZo.Sequence.DataStreams.Design" %>
<asp:HiddenField ID="HiddenFormatterContent" runat="server" />
