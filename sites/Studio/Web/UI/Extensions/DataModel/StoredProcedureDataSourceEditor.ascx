<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Extensions.DataModel.StoredProcedureDataSourceEditor, SelleZo.Sequence.Extensions.Design" %>
<asp:UpdatePanel ID="ConnectionStringRadioUpdatePanel" runat="server" />
<asp:RadioButton ID="DefaultDataBaseRadioButton" runat="server" GroupName="ConnectionStringType" AutoPostBack="true" OnCheckedChanged="ConnectionStringTypeCheckedChanged" />
<asp:RadioButton ID="ExternalDatabaseRadioButton" runat="server" GroupName="ConnectionStringType" AutoPostBack="true" OnCheckedChanged="ConnectionStringTypeCheckedChanged" />
<asp:TextBox ID="ConnectionStringNameTextBox" runat="server" AutoPostBack="true" OnTextChanged="OnStoredProceduresConnectionStringNameChanged" />
<asp:Button ID="ConnectionStringButton" runat="server" />
<asp:UpdatePanel ID="SearchBoxUpdatePanel" runat="server" UpdateMode="Conditional" />
<asp:TextBox ID="StoredProceduresSearchBox" runat="server" />
<asp:UpdatePanel ID="ListBoxUpdatePanel" runat="server" UpdateMode="Conditional" />
<asp:ListBox ID="StoredProceduresListBox" runat="server" AutoPostBack="true" OnSelectedIndexChanged="OnStoredProceduresListBoxSelectedIndexChanged" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="StoredProceduresListBox" />
<asp:UpdatePanel ID="StoredProcedureNameLabelUpdatePanel" runat="server" UpdateMode="Conditional" />
<asp:Label ID="StoredProcedureNameLabel" runat="server" />
<asp:UpdatePanel ID="ParametersGridViewUpdatePanel" runat="server" />
<asp:DataGrid ID="ParametersGridView" runat="server"><Columns><asp:TemplateColumn><ItemTemplate><asp:Label ID="NameLabel" runat="server" /><asp:Label ID="TypeLabel" runat="server" /><asp:Label ID="SizeLabel" runat="server" /><asp:DropDownList ID="MaskDropDownList" runat="server" /><asp:HiddenField ID="IsNullableHiddenField" runat="server" /><asp:TextBox ID="ValueTextBox" runat="server" /><input type="button" id="DotsButton" runat="server" /></ItemTemplate></asp:TemplateColumn></Columns></asp:DataGrid>
<asp:UpdatePanel ID="AliasUpdatePanel" runat="server" UpdateMode="Conditional" />
<asp:TextBox ID="AliasTextBox" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="AliasTextBox" />
<asp:CustomValidator ID="CustomValidator1" runat="server" ControlToValidate="AliasTextBox" ErrorMessage="A query with this name already exists." OnServerValidate="CheckQueryName" />
<asp:CustomValidator ID="CustomValidator2" runat="server" ControlToValidate="AliasTextBox" ErrorMessage="The name holds characters a query name cannot." OnServerValidate="CheckCharacters" />
<asp:UpdatePanel ID="HiddenFieldsUpdatePanel" runat="server" />
<input type="hidden" id="ParametersHiddenField" runat="server" />
<input type="button" id="ExpressionButton" runat="server" />
