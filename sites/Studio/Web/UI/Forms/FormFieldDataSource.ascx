<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Forms.FormFieldDataSource, SelleZo.Sequence.Design" %>
<table id="AliasTable" runat="server"></table>
<asp:HiddenField ID="ComboTableNameHiddenField" runat="server" />
<asp:HiddenField ID="CombKeyFieldHiddenField" runat="server" />
<asp:HiddenField ID="ComboDisplayNameHiddenField" runat="server" />
<asp:TextBox ID="TableAliasTextBox" runat="server" />
<asp:TextBox ID="NewFieldNameTextBox" runat="server" />
<asp:DropDownList ID="NewFieldTypeDropDownList" runat="server" />
<asp:Button ID="AddNewFieldButton" runat="server" />
<asp:ListBox ID="FieldsListBox" runat="server" />
<asp:Button ID="RemoveFieldButton" runat="server" />
<asp:TextBox ID="SelectedFieldNameTextBox" runat="server" />
<asp:DropDownList ID="SelectedValueFieldNameDropDownList" runat="server" />
<asp:DropDownList ID="SelectedSortFieldNameDropDownList" runat="server" />
