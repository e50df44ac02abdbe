<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.UpdateExternalAssembly, SelleZo.Sequence.Studio" MasterPageFile="~/Tables/TableUpdatePage.Master" %>
<%@ Register TagPrefix="uc" TagName="ExternalAssemblyEditor" Src="~/Web/UI/Externals/ExternalAssemblyEditor.ascx" %>
<asp:Content ContentPlaceHolderID="titleHolder" runat="server">
<asp:Label ID="lblTableName" runat="server" />
<uc:ExternalAssemblyEditor ID="ExternalAssemblyEditorControl" runat="server" />
</asp:Content>
