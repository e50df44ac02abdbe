<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Activities.AccessControl.StopSharingDetails, SelleZo.Sequence.Design" %>
<asp:RadioButton ID="SetFromListRadioButton" GroupName="StopSharing" AutoPostBack="true" OnCheckedChanged="OnStopSharingCheckedChanged" runat="server" />
<asp:Label ID="SetFromListLabel" runat="server" />
<asp:DropDownList ID="SharingActiviesDropDownList" DataTextField="Name" DataValueField="Id" runat="server" />
<asp:RequiredFieldValidator ID="RequiredSharingActivies" ControlToValidate="SharingActiviesDropDownList" runat="server" />
<asp:RadioButton ID="SetDynamicRadioButton" GroupName="StopSharing" AutoPostBack="true" OnCheckedChanged="OnStopSharingCheckedChanged" runat="server" />
<asp:Label ID="SetDynamicLabel" runat="server" />
<asp:TextBox ID="DynamicExpression" runat="server" />
<asp:Button ID="DynamicExpressionButton" runat="server" />
<asp:RequiredFieldValidator ID="RequiredDynamicExpression" ControlToValidate="DynamicExpression" runat="server" />
