<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Extensions.DataModel.TableDataSourceQueryProperties, SelleZo.Sequence.Extensions.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<asp:RadioButtonList ID="TableTypeRadioButtonList" runat="server" AutoPostBack="true" OnSelectedIndexChanged="OnRadioButtonListSelectedIndexChanged"><asp:ListItem Text="New table" Value="New" /><asp:ListItem Text="Table of the current workflow" Value="CurrentWorkflow" /><asp:ListItem Text="External table" Value="ExternalTable" /></asp:RadioButtonList>
<rad:RadListBox ID="CurrentWorkflowListBox" runat="server" AutoPostBack="true" OnSelectedIndexChanged="OnCurrentWorkflowListBoxSelectedIndexChanged" />
<asp:HiddenField ID="CurrentSelectedActivityQueryHiddenField" runat="server" />
<asp:Button ID="RefreshCurrentSelectedActivityQueryButton" runat="server" />
<asp:TextBox ID="SelectedTableTextBox" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="SelectedTableTextBox" />
<asp:TextBox ID="AliasTextBox" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="AliasTextBox" />
<asp:CustomValidator ID="CustomValidator1" runat="server" ControlToValidate="AliasTextBox" ErrorMessage="A query with this name already exists." OnServerValidate="CheckQueryName" />
<asp:CustomValidator ID="CustomValidator2" runat="server" ControlToValidate="AliasTextBox" ErrorMessage="The name holds characters a query name cannot." OnServerValidate="CheckCharacters" />
<asp:TextBox ID="FieldNameTextBox" runat="server" />
<asp:TextBox ID="FieldValueTextBox" runat="server" />
<asp:Button ID="KeyValueButton" runat="server" />
<asp:TextBox ID="SecondaryFieldNameTextBox" runat="server" />
<asp:TextBox ID="SecondaryFieldValueTextBox" runat="server" />
<asp:Button ID="SecondaryKeyValueButton" runat="server" />
<asp:TextBox ID="ConnectionStringTextBox" runat="server" />
<asp:Button ID="ConnectionStringButton" runat="server" />
