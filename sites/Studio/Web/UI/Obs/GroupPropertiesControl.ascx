<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Obs.GroupPropertiesControl, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<%@ Register TagPrefix="sx" Namespace="SelleZo.Sequence.Web.UI" Assembly="SelleZo.Sequence.Extensions" %>
<sx:DataManagerControl ID="dmDataManager" runat="server" OnDataContextManagerCreating="dmDataManager_DataContextManagerCreating" />
<asp:Label ID="NameLabel" runat="server" />
<asp:TextBox ID="NameTextBox" runat="server" />
<asp:RequiredFieldValidator ID="NameRequiredFieldValidator" ControlToValidate="NameTextBox" runat="server" />
<asp:Label ID="MailboxLabel" runat="server" />
<asp:TextBox ID="MailboxTextBox" runat="server" />
<asp:Label ID="CalendarLabel" runat="server" />
<sf:ComboBox ID="CalendarComboBox" runat="server" DataSourceID="dsCalendars" DataValueField="Id" DataTextField="Name" />
<sf:DataSource ID="dsCalendars" runat="server" QueryName="Calendars" />
<asp:Label ID="CostPerPersonLabel" runat="server" />
<sf:NumericTextBox ID="CostPerPersonTextBox" runat="server" />
<asp:Panel ID="InheritFromParentPanel" runat="server" />
<asp:CheckBox ID="InheritPermissionsCheckBox" runat="server" />
<sf:Button ID="SaveButton" runat="server" />
<sf:Button ID="btnClose" runat="server" />
