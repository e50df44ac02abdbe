<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.InProcessServiceConsumers.Tables.UpdateInProcessServiceConsumer, SelleZo.Sequence.Design" MasterPageFile="~/Web/UI/Tables/TableUpdatePage.master" %>
<%@ Register TagPrefix="uc" TagName="InProcessConsumerEditor" Src="~/Web/UI/InProcessServiceConsumers/InProcessConsumerEditor.ascx" %>
<asp:Content ContentPlaceHolderID="titleHolder" runat="server">
<asp:Label ID="lblTableName" runat="server" />
<uc:InProcessConsumerEditor ID="InProcessConsumerEditorControl" runat="server" />
</asp:Content>
