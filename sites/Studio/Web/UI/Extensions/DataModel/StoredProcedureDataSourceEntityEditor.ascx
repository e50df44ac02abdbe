<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Extensions.DataModel.StoredProcedureDataSourceEntityEditor, SelleZo.Sequence.Extensions.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<sd:GridView ID="ServiceProjectionGrid" runat="server" DataKeyNames="Name"><Columns><asp:TemplateField><ItemTemplate><asp:TextBox ID="NameTextBox" runat="server" OnTextChanged="OnFieldNameChanged" /><asp:TextBox ID="FieldTextBox" runat="server" /><asp:CheckBox ID="IsKeyCheckBox" runat="server" OnCheckedChanged="OnIsKeyChangedCheckedChanged" /></ItemTemplate></asp:TemplateField></Columns></sd:GridView>
<asp:ListBox ID="ResultMembersListBox" runat="server" />
<asp:Button ID="ResultDblButton" runat="server" />
<asp:Button ID="AddFieldButton" runat="server" />
<asp:TextBox ID="GridRowsCountTextBox" runat="server" />
<asp:RequiredFieldValidator ID="GridRowsCountRequiredValidator" runat="server" ControlToValidate="GridRowsCountTextBox" />
