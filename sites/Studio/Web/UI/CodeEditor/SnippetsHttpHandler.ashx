<%@ WebHandler Language="C#" Class="SelleZo.Sequence.Design.Web.UI.CodeEditor.SnippetsHttpHandler, SelleZo.Sequence.Design" %>
