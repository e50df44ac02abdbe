<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Extensions.DataModel.ServiceDataSourceParametersEditor, SelleZo.Sequence.Extensions.Design" %>
<asp:GridView ID="ParametersGridView" runat="server"><Columns><asp:TemplateField><ItemTemplate><asp:TextBox ID="NameTextBox" runat="server" /><asp:DropDownList ID="TypeDropDownList" runat="server" /><asp:DropDownList ID="MaskDropDownList" runat="server" /><asp:CheckBox ID="NullableCheckBox" runat="server" /><asp:ImageButton ID="DeleteParameterButton" runat="server" /><asp:ImageButton ID="SelectImageButton" runat="server" /></ItemTemplate></asp:TemplateField></Columns></asp:GridView>
<asp:UpdatePanel ID="ServiceParametersUpdatePanel" runat="server" />
<asp:LinkButton ID="AddNewParameterLinkButton" runat="server" />
<asp:ImageButton ID="MoveUpButton" runat="server" />
<asp:ImageButton ID="MoveDownButton" runat="server" />
