<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Security.Controls.AccessControlRole, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<asp:ListView ID="PermissionsList" runat="server" OnItemDataBound="OnPermissionsListItemDataBound"><LayoutTemplate><asp:PlaceHolder ID="itemPlaceholder" runat="server" /></LayoutTemplate><ItemTemplate><asp:Label ID="Category" runat="server" /><asp:ListView ID="ActionsList" runat="server" OnItemDataBound="OnActionsListItemDataBound"><LayoutTemplate><asp:PlaceHolder ID="itemPlaceholder" runat="server" /></LayoutTemplate><ItemTemplate><asp:Label ID="Action" runat="server" /><asp:Image ID="DetailsIcon" runat="server" /><asp:HiddenField ID="ActionValue" runat="server" /><asp:RadioButtonList ID="Rules" runat="server"><asp:ListItem Text="Not set" Value="0" /><asp:ListItem Text="Allow" Value="1" /><asp:ListItem Text="Deny" Value="2" /></asp:RadioButtonList></ItemTemplate></asp:ListView></ItemTemplate></asp:ListView>
<asp:HiddenField ID="HasChanges" runat="server" />
<asp:Label ID="NameLabel" runat="server" />
<asp:TextBox ID="NameTextBox" runat="server" />
<asp:RequiredFieldValidator ID="NameRequired" ControlToValidate="NameTextBox" runat="server" />
<asp:CustomValidator ID="NameUnique" ControlToValidate="NameTextBox" runat="server" OnServerValidate="OnNameUniqueServerValidate" />
<asp:Label ID="DescriptionLable" runat="server" />
<asp:TextBox ID="DescriptionTextBox" runat="server" />
<asp:Label ID="PermissionsLabel" runat="server" />
<rad:RadToolTipManager ID="DescriptionToolTipManager" runat="server" />
