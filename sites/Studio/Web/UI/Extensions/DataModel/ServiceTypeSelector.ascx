<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Extensions.DataModel.ServiceTypeSelector, SelleZo.Sequence.Extensions.Design" %>
<asp:DropDownList ID="ProvidersDropDownList" runat="server" />
<asp:PlaceHolder ID="ProvidersPh" runat="server" />
<iframe id="errorFrame" runat="server"></iframe>
<asp:Label ID="nameLabel" runat="server" />
<asp:TextBox ID="nameTextBox" runat="server" />
<asp:RequiredFieldValidator ID="nameRequiredValidator" runat="server" ControlToValidate="nameTextBox" />
<asp:CustomValidator ID="NameCustomValidator" runat="server" />
