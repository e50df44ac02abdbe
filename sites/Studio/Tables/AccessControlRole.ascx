<%@ Control Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.AccessControlRole, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<asp:ListView ID="PermissionsList" runat="server" OnItemDataBound="OnPermissionsListItemDataBound"><LayoutTemplate><asp:PlaceHolder ID="itemPlaceholder" runat="server" /></LayoutTemplate><ItemTemplate><asp:Label ID="Category" runat="server" /><asp:ListView ID="ActionsList" runat="server" OnItemDataBound="OnActionsListItemDataBound"><LayoutTemplate><asp:PlaceHolder ID="itemPlaceholder" runat="server" /></LayoutTemplate><ItemTemplate><asp:Label ID="Action" runat="server" /><asp:Image ID="DetailsIcon" runat="server" /><asp:HiddenField ID="ActionValue" runat="server" /><asp:RadioButtonList ID="Rules" runat="server" RepeatDirection="Horizontal"><asp:ListItem Value="0" Text="Not set" /><asp:ListItem Value="1" Text="Allow" /><asp:ListItem Value="2" Text="Deny" /></asp:RadioButtonList></ItemTemplate></asp:ListView></ItemTemplate></asp:ListView>
<asp:HiddenField ID="HasChanges" runat="server" />
<asp:Label ID="NameLabel" runat="server" />
<asp:TextBox ID="NameTextBox" runat="server" />
<asp:RequiredFieldValidator ID="NameRequired" runat="server" ControlToValidate="NameTextBox" />
<asp:CustomValidator ID="NameUnique" runat="server" ControlToValidate="NameTextBox" OnServerValidate="OnNameUniqueServerValidate" />
<asp:Label ID="DescriptionLable" runat="server" />
<asp:TextBox ID="DescriptionTextBox" runat="server" />
<asp:Label ID="PermissionsLabel" runat="server" />
<rad:RadToolTipManager ID="DescriptionToolTipManager" runat="server" />
