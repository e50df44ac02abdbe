<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Activities.RestServiceConsumer.RestServiceUsageOptions, SelleZo.Sequence.Design" %>
<asp:Label ID="Label1" runat="server" />
<asp:RadioButton ID="CreateNewRadioButton" runat="server" />
<asp:Label ID="Label2" runat="server" />
<asp:RadioButton ID="UseExistingRadioButton" runat="server" />
<asp:Label ID="Label3" runat="server" />
