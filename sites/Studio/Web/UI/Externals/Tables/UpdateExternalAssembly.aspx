<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Externals.Tables.UpdateExternalAssembly, SelleZo.Sequence.Design" MasterPageFile="~/Web/UI/Tables/TableUpdatePage.master" %>
<%@ Register TagPrefix="uc" TagName="ExternalAssemblyEditor" Src="~/Web/UI/Externals/ExternalAssemblyEditor.ascx" %>
<asp:Content ContentPlaceHolderID="titleHolder" runat="server">
<asp:Label ID="lblTableName" runat="server" />
<uc:ExternalAssemblyEditor ID="ExternalAssemblyEditorControl" runat="server" />
</asp:Content>
