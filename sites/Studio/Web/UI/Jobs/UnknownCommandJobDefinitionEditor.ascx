<%@ Control Language="C#" Inherits="SelleZo.Sequence.Jobs.Design.Web.UI.UnknownCommandJobDefinitionEditor, SelleZo.Sequence.Jobs.Design" %>
