<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.WorkflowStageSetItemsEditor, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<rad:RadGrid ID="ItemsGrid" runat="server" />
<asp:UpdatePanel ID="ItemUpdatePanel" runat="server" />
<asp:Label ID="SetNameLabel" runat="server" />
<asp:TextBox ID="SetNameTextBox" runat="server" />
<asp:RequiredFieldValidator ID="SetNameRequired" ControlToValidate="SetNameTextBox" runat="server" />
<asp:CustomValidator ID="SetNameUnique" runat="server" />
<asp:CustomValidator ID="UniqueStageNameValidator" runat="server" />
<asp:Button ID="UpButton" runat="server" />
<asp:Button ID="DownButton" runat="server" />
<asp:Button ID="DeleteButton" runat="server" />
<rad:RadButton ID="AddOptionButton" runat="server" />
