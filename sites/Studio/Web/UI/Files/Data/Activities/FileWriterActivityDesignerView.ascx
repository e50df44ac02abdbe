<%@ Control Language="C#" Inherits="SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data.Activities.FileWriterActivityDesignerView, SelleZo.Sequence.Files.Data.Design" %>
