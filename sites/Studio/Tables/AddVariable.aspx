<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.AddVariable, SelleZo.Sequence.Studio" MasterPageFile="~/Tables/TableAddPage.Master" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<asp:Content ContentPlaceHolderID="titleHolder" runat="server">
<asp:Label ID="lblTableName" runat="server" />
<asp:Label ID="NameLabel" runat="server" />
<asp:TextBox ID="Name" runat="server" />
<asp:RequiredFieldValidator ID="NameRequired" runat="server" ControlToValidate="Name" />
<asp:CustomValidator ID="NameUnique" runat="server" ControlToValidate="Name" OnServerValidate="OnNameUniqueServerValidate" />
<asp:Label ID="AliasLabel" runat="server" />
<asp:TextBox ID="Alias" runat="server" />
<asp:Label ID="VariableTypesLable" runat="server" />
<sf:ComboBox ID="VariableTypes" runat="server" />
<asp:RequiredFieldValidator ID="VariableTypesRequired" runat="server" ControlToValidate="VariableTypes" />
</asp:Content>
