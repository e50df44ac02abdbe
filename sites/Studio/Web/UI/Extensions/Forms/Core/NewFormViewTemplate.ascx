<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Extensions.Forms.Core.NewFormViewTemplate, SelleZo.Sequence.Extensions.Design" %>
<%@ Register TagPrefix="uc" TagName="CreationModeSelection" Src="~/Web/UI/Extensions/Forms/Activities/CreationModeSelection.ascx" %>
<uc:CreationModeSelection ID="CreationModeSelection" runat="server" />
<asp:TextBox ID="NameTextBox" runat="server" />
