<%@ Control Language="C#" Inherits="SelleZo.Sequence.DataStreams.Design.Views.Visuals.VisualFormatComposite, SelleZo.Sequence.DataStreams.Design" %>
<%@ Register TagPrefix="codeedit12" Namespace="SelleZo.Sequence.Design.Web.UI.CodeEditor" Assembly="SelleZo.Sequence.Design" %>
<codeedit12:CodeTextBox ID="AdvancedFormatCodeEditorControl" runat="server" OnTextChanged="OnAdvancedFormatCodeEditorChanged" />
