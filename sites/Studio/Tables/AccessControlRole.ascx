<%@ Control Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.AccessControlRole, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<asp:ListView ID="PermissionsList" runat="server"><LayoutTemplate><asp:PlaceHolder ID="itemPlaceholder" runat="server" /></LayoutTemplate><ItemTemplate><asp:ListView ID="ActionsList" runat="server"><LayoutTemplate><asp:PlaceHolder ID="itemPlaceholder" runat="server" /></LayoutTemplate><ItemTemplate><asp:HiddenField ID="ActionValue" runat="server" /><asp:RadioButtonList ID="Rules" runat="server" /></ItemTemplate></asp:ListView><asp:Label ID="Category" runat="server" /><asp:Label ID="Action" runat="server" /><asp:Image ID="DetailsIcon" runat="server" /></ItemTemplate></asp:ListView>
<asp:HiddenField ID="HasChanges" runat="server" />
<asp:Label ID="NameLabel" runat="server" />
<asp:TextBox ID="NameTextBox" runat="server" />
<asp:RequiredFieldValidator ID="NameRequired" runat="server" ControlToValidate="NameTextBox" />
<asp:CustomValidator ID="NameUnique" runat="server" />
<asp:Label ID="DescriptionLable" runat="server" />
<asp:TextBox ID="DescriptionTextBox" runat="server" />
<asp:Label ID="PermissionsLabel" runat="server" />
<rad:RadToolTipManager ID="DescriptionToolTipManager" runat="server" />
