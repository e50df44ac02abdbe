<%@ Control Language="C#" Inherits="SelleZo.Sequence.DataStreams.Design.Views.Visuals.RowToLabelValueDataTranslatorEditor, SelleZo.Sequence.DataStreams.Design" %>
