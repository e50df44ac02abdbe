<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Extensions.DataModel.ServiceDataSourceEditor, SelleZo.Sequence.Extensions.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<sd:GridView ID="serviceProjectionGrid" runat="server"><Columns><asp:TemplateField><ItemTemplate><asp:TextBox ID="nameTextBox" runat="server" /><asp:TextBox ID="fieldTextBox" runat="server" /><asp:CheckBox ID="IsKeyCheckBox" runat="server" /><asp:Button ID="fieldExpressionButton" runat="server" /><asp:RequiredFieldValidator ID="ValueRequiredValidator" runat="server" ControlToValidate="fieldTextBox" /><asp:CustomValidator ID="ValueValidValidator" runat="server" /><asp:CustomValidator ID="NameSpecialCharacterValidator" runat="server" /></ItemTemplate></asp:TemplateField></Columns></sd:GridView>
<asp:TextBox ID="DataSourceTextBox" runat="server" />
<asp:CustomValidator ID="InternalDataSourceValidator" runat="server" OnServerValidate="OnInternalDataSourceServerValidate" />
<asp:Button ID="ShowInternalDataSourceMembersButton" runat="server" />
<asp:ListBox ID="ResultMembersListBox" runat="server" />
<asp:TextBox ID="expressionTextBox" runat="server" />
<asp:Button ID="expressionButton" runat="server" />
<asp:Button ID="addExpressionButton" runat="server" />
<asp:Button ID="addFieldButton" runat="server" />
