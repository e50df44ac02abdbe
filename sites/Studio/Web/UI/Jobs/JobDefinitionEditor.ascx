<%@ Control Language="C#" Inherits="SelleZo.Sequence.Jobs.Design.Web.UI.JobDefinitionEditor, SelleZo.Sequence.Jobs.Design" %>
<asp:TextBox ID="JobNameTextBox" runat="server" />
<asp:DropDownList ID="JobHostDropDownList" runat="server" />
<asp:DropDownList ID="CommandTypeDropDownList" runat="server" AutoPostBack="true" />
<asp:PlaceHolder ID="CommandViewPlaceHolder" runat="server" />
