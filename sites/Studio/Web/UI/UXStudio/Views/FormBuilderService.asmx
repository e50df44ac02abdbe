<%@ WebService Language="C#" Class="SelleZo.Sequence.Forms.Design.Web.FormBuilderService, SelleZo.Sequence.Forms.Design" %>
