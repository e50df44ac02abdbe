<%@ Page Language="C#" Inherits="SelleZo.Sequence.Runtime.Web.UI.ChooseRecipients, SelleZo.Sequence.Runtime.Web.UI" MasterPageFile="~/_layouts/Masters/RuntimeDialogMaster.master" %>
<%@ Register TagPrefix="sq" Namespace="SelleZo.Sequence.Client.Web.UI.Controls" Assembly="SelleZo.Sequence.Client.Web.UI" %>
<asp:Content ContentPlaceHolderID="SM" runat="server">
<asp:Image ID="HeaderImage" runat="server" />
<asp:Label ID="WindowTitleLabel" runat="server" />
<asp:Panel ID="ChooseRecipientsContent" runat="server">
<asp:UpdatePanel ID="UpdatePanel" runat="server"><ContentTemplate>
<sq:RecipientPicker ID="RecipientPicker" runat="server" />
</ContentTemplate></asp:UpdatePanel>
<asp:UpdatePanel ID="RecipientsFieldUpdatePanel" runat="server"><ContentTemplate>
<asp:HiddenField ID="RecHidden" runat="server" />
</ContentTemplate></asp:UpdatePanel>
<asp:Button ID="SaveAndCloseButton" runat="server" OnClick="SaveAndCloseButton_Click" />
</asp:Panel>
<asp:UpdateProgress ID="UpdateProgress1" runat="server"><ProgressTemplate></ProgressTemplate></asp:UpdateProgress>
</asp:Content>
