<%@ Control Language="C#" Inherits="SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource.ParametersList, SelleZo.Sequence.UXStudio" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="uc" TagName="ParameterEditor" Src="~/Web/UI/UXStudio/Views/AspMarkup/Wizards/DataSource/Parameters/ParameterEditor.ascx" %>
<asp:PlaceHolder ID="AvailableParametersPlaceHolder" runat="server">
<asp:Label ID="AvailableParametersLabel" runat="server" />
<asp:UpdatePanel ID="AvailableParametersUpdatePanel" runat="server"><ContentTemplate><rad:RadListBox ID="AvailableParametersListBox" runat="server" AllowTransfer="true" TransferToID="ParametersListBox" OnTransferring="OnAvailableParametersListBoxTransferring" /></ContentTemplate></asp:UpdatePanel>
<asp:Button ID="AddParameterButton" runat="server" Text="Add parameter" OnClick="OnAddParameterButtonClick" />
</asp:PlaceHolder>
<asp:Label ID="ParametersLabel" runat="server" />
<asp:UpdatePanel ID="ParametersListBoxUpdatePanel" runat="server"><ContentTemplate><rad:RadListBox ID="ParametersListBox" runat="server" AllowReorder="true" AllowDelete="true" OnSelectedIndexChanged="OnParametersListBoxSelectedIndexChanged" OnReordering="OnParametersListBoxReordering" OnDeleting="OnParametersListBoxDeleting" OnDeleted="OnParametersListBoxDeleted" OnItemDataBound="OnParametersListBoxItemDataBound"><ItemTemplate><asp:Label ID="ParameterName" runat="server" /><asp:Label ID="ParameterValue" runat="server" /></ItemTemplate></rad:RadListBox></ContentTemplate></asp:UpdatePanel>
<asp:UpdatePanel ID="ParameterEditorsUpdatePanel" runat="server"><ContentTemplate><uc:ParameterEditor ID="ParametersEditor" runat="server" /></ContentTemplate></asp:UpdatePanel>
