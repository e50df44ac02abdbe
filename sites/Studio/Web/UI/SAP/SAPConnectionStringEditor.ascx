<%@ Control Language="C#" Inherits="SelleZo.Sequence.SAPConnector.Design.Web.UI.SAP.SAPConnectionStringEditor, SelleZo.Sequence.SAPConnector.Design" %>
<asp:TextBox ID="ClientTextBox" runat="server" />
<asp:TextBox ID="UsernameTextBox" runat="server" />
<asp:TextBox ID="PasswordTextBox" runat="server" AutoPostBack="true" OnTextChanged="OnPasswordTextBoxTextChanged" />
<asp:PlaceHolder ID="NewPasswordPlaceHolder" runat="server"><asp:TextBox ID="NewPasswordTextBox" runat="server" /></asp:PlaceHolder>
<asp:TextBox ID="LanguageTextBox" runat="server" />
<asp:TextBox ID="ExtensionsTextBox" runat="server" />
<asp:RadioButton ID="SingleAppServerRadioButton" runat="server" />
<asp:TextBox ID="HostTextBox" runat="server" />
<asp:TextBox ID="SystemNumberTextBox" runat="server" />
<asp:RadioButton ID="LoadBalancingRadioButton" runat="server" />
<asp:TextBox ID="MessageServerTextBox" runat="server" />
<asp:TextBox ID="LogonGroupTextBox" runat="server" />
<asp:TextBox ID="SIDTextBox" runat="server" />
<asp:RadioButton ID="HttpUrlRadioButton" runat="server" />
<asp:TextBox ID="HttpUrlTextBox" runat="server" />
