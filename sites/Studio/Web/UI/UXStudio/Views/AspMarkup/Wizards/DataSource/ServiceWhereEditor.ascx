<%@ Control Language="C#" Inherits="SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource.ServiceWhereEditor, SelleZo.Sequence.UXStudio" %>
<%@ Register TagPrefix="uc" TagName="ParametersList" Src="~/Web/UI/UXStudio/Views/AspMarkup/Wizards/DataSource/ParametersList.ascx" %>
<uc:ParametersList ID="ParametersList" runat="server" />
