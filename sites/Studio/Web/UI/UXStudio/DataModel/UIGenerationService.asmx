<%@ WebService Language="C#" Class="SelleZo.Sequence.Forms.Design.Web.UIGenerationService, SelleZo.Sequence.Forms.Design" %>
