<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Extensions.DataModel.ImportsListEditor, SelleZo.Sequence.Extensions.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<asp:ListView ID="ImportsListView" runat="server"><LayoutTemplate><asp:PlaceHolder ID="itemPlaceholder" runat="server" /></LayoutTemplate><ItemTemplate><asp:TextBox ID="AliasTextBox" runat="server" /><asp:TextBox ID="ImportTextBox" runat="server" /><asp:Button ID="ImportExplorerButton" runat="server" /></ItemTemplate></asp:ListView>
<asp:CustomValidator ID="ImportsListViewCustomValidator" runat="server" OnServerValidate="OnImportsListViewCustomValidatorServerValidate" />
<sd:ValidationSummary ID="ControlValidationSummary" runat="server" />
<asp:LinkButton ID="AddNewImportLinkButton" runat="server" />
<asp:TextBox ID="DummyTextBox" runat="server" />
