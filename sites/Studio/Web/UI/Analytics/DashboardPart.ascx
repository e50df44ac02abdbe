<%@ Control Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.DashboardPart, SelleZo.Sequence.Analytics.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<asp:ListView ID="DashboardListView" runat="server" OnItemDataBound="OnDashboardListViewItemDataBound" OnLayoutCreated="OnDashboardListViewLayoutCreated"><LayoutTemplate><asp:Literal ID="DashboardsTitleLiteral" runat="server" /><asp:PlaceHolder ID="itemPlaceholder" runat="server" /></LayoutTemplate><ItemTemplate><asp:Label ID="ItemTemplateNameLabel" runat="server" /><asp:ImageButton ID="DeleteDashboardImageButton" runat="server" OnClick="OnDeleteDashboardImageButtonClick" /><asp:ImageButton ID="EditDashboardImageButton" runat="server" /></ItemTemplate></asp:ListView>
<rad:RadWindow ID="NewDashboardWindow" runat="server" />
<asp:UpdatePanel ID="NewDashboardWindowUpdatePanel" runat="server" />
<asp:Label ID="NewDashboardNameLabel" runat="server" />
<asp:TextBox ID="NewDashboardNameTextBox" runat="server" />
<asp:RequiredFieldValidator ID="DashboardNameRequiredFieldValidator" runat="server" ControlToValidate="NewDashboardNameTextBox" />
<asp:CustomValidator ID="NewLengthValidator" runat="server" ControlToValidate="NewDashboardNameTextBox" ErrorMessage="The name may have 50 characters at most." OnServerValidate="OnNewLengthValidatorServerValidate" />
<asp:CustomValidator ID="DashboardNameExistsValidator" runat="server" ControlToValidate="NewDashboardNameTextBox" ErrorMessage="A dashboard with this name already exists." OnServerValidate="OnDashboardNameExistsValidatorServerValidate" />
<asp:CustomValidator ID="DashboardNameRegExValidator" runat="server" ControlToValidate="NewDashboardNameTextBox" ErrorMessage="The name must start with a letter and hold only letters, digits and spaces." OnServerValidate="OnDashboardNameRegExValidatorServerValidate" />
<asp:Button ID="CreateDashboardButton" runat="server" Text="Create" OnClick="OnNewDashboardCreateRadButtonClick" />
<asp:Button ID="CloseDialogButton" runat="server" Text="Close" CausesValidation="false" />
<div id="PartDiv" runat="server"></div>
<asp:Label ID="ReportsLabel" runat="server" />
<span id="spanImport" runat="server"></span>
<asp:LinkButton ID="ImportDashboard" runat="server" />
<asp:UpdatePanel ID="DashboardListUpdatePanel" runat="server" UpdateMode="Conditional" />
<asp:LinkButton ID="NewDashboardLinkButton" runat="server" />
