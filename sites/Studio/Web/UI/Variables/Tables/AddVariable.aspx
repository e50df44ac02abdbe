<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Variables.Tables.AddVariable, SelleZo.Sequence.Design" MasterPageFile="~/Web/UI/Tables/TableAddPage.master" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<asp:Content ContentPlaceHolderID="titleHolder" runat="server">
<asp:Label ID="lblTableName" runat="server" />
<asp:Label ID="NameLabel" runat="server" />
<asp:TextBox ID="Name" runat="server" />
<asp:RequiredFieldValidator ID="NameRequired" ControlToValidate="Name" runat="server" />
<asp:CustomValidator ID="NameUnique" ControlToValidate="Name" OnServerValidate="OnNameUniqueServerValidate" runat="server" />
<asp:RegularExpressionValidator ID="NameSpecialCharacter" ControlToValidate="Name" runat="server" />
<asp:Label ID="AliasLabel" runat="server" />
<asp:TextBox ID="Alias" runat="server" />
<asp:Label ID="VariableTypesLable" runat="server" />
<sf:ComboBox ID="VariableTypes" AutoPostBack="true" OnSelectedIndexChanged="OnVariableTypesSelectedIndexChanged" runat="server" />
<asp:RequiredFieldValidator ID="VariableTypesRequired" ControlToValidate="VariableTypes" runat="server" />
<asp:Panel ID="StringLengthPanel" runat="server">
<asp:Label ID="LengthLabel" runat="server" />
<rad:RadNumericTextBox ID="StringLength" runat="server" />
<asp:RequiredFieldValidator ID="StringSizeRequired" ControlToValidate="StringLength" runat="server" />
<asp:CheckBox ID="UsingMaxLength" AutoPostBack="true" OnCheckedChanged="OnUsingMaxLengthCheckedChanged" runat="server" />
<asp:Label ID="UsingMaxLengthLabel" runat="server" />
</asp:Panel>
<asp:Label ID="VisibleLabel" runat="server" />
<asp:CheckBox ID="VisibleCheckbox" runat="server" />
</asp:Content>
