<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Messaging.AdvancedMessage, SelleZo.Sequence.Design" %>
<table>
<tr id="hyperLinkLabelRow" runat="server"><td></td></tr>
<tr id="hyperLinkRow" runat="server"><td></td></tr>
<tr id="Tr2" runat="server"><td></td></tr>
<tr id="Tr1" runat="server"><td></td></tr>
<tr><td id="tdSender" runat="server"></td><td id="tdCustomSender" runat="server"></td></tr>
</table>
<asp:UpdatePanel ID="amUpdatePanel" runat="server" />
<asp:DropDownList ID="cmbSenderMode" runat="server" />
<asp:TextBox ID="txtCustomSender" runat="server" />
<asp:Button ID="btnCustomSender" runat="server" />
<asp:CheckBox ID="headerMessageCheckBox" runat="server" />
<asp:Button ID="headerMessageButton" runat="server" />
<asp:TextBox ID="hyperlinkTextBox" runat="server" />
<asp:Button ID="hyperlinkExpressionButton" runat="server" />
<asp:DropDownList ID="cmbLocalizationMode" OnSelectedIndexChanged="OncmbLocalizationModeSelectedIndexChanged" runat="server"><asp:ListItem Value="0" Text="Message" /><asp:ListItem Value="1" Text="Workflow" /><asp:ListItem Value="2" Text="Recipient" /></asp:DropDownList>
<asp:Button ID="refreshHeaderButton" CausesValidation="false" OnClick="OnRefreshHeaderButtonClick" runat="server" />
<input type="hidden" id="hedaerValueHidden" runat="server" />
<asp:CustomValidator ID="cvCustomSender" OnServerValidate="OnCustomSenderValidate" runat="server" />
