<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Activities.ActivityDetails, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<asp:TextBox ID="NameTextBox" runat="server" />
<asp:RegularExpressionValidator ID="Regularexpressionvalidator1" ControlToValidate="NameTextBox" runat="server" />
<asp:TextBox ID="AliasTextBox" runat="server" />
<sf:TextArea ID="DescriptionTextBox" runat="server" />
