<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Messaging.MessageHeaders, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<sd:GridView ID="gvHeader" OnRowCommand="OnHeaderRowCommand" runat="server"><Columns><asp:TemplateField><ItemTemplate><asp:TextBox ID="headerNameTextBox" runat="server" /><asp:TextBox ID="headerValueTextBox" runat="server" /><asp:Button ID="valueExpressionButton" runat="server" /><asp:ImageButton ID="removeButton" AlternateText="Remove" CommandName="Remove" runat="server" /></ItemTemplate></asp:TemplateField></Columns></sd:GridView>
<asp:LinkButton ID="addHeaderButton" Text="Add header" OnClick="OnAddHeaderClick" runat="server" />
