<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Security.Controls.AccessControlRole, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<asp:HiddenField ID="HasChanges" runat="server" />
<asp:Label ID="NameLabel" runat="server" />
<asp:TextBox ID="NameTextBox" runat="server" />
<asp:RequiredFieldValidator ID="NameRequired" runat="server" />
<asp:CustomValidator ID="NameUnique" runat="server" />
<asp:Label ID="DescriptionLable" runat="server" />
<asp:TextBox ID="DescriptionTextBox" runat="server" />
<asp:Label ID="PermissionsLabel" runat="server" />
<rad:RadToolTipManager ID="DescriptionToolTipManager" runat="server" />
<asp:ListView ID="PermissionsList" runat="server" />
