<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.ComponentModel.WorkflowValidationMessageGrid, SelleZo.Sequence.Design" %>
<asp:GridView ID="ValidationMessagesGridView" runat="server"><Columns><asp:TemplateField><ItemTemplate><asp:Image ID="IconImage" runat="server" /></ItemTemplate></asp:TemplateField></Columns></asp:GridView>
<asp:Panel ID="ValidationSuccessPanel" runat="server" />
<asp:Image ID="Image1" runat="server" />
<asp:Literal ID="ValidationSuccessText" runat="server" />
<asp:Panel ID="ValidationMessagesGridPanel" runat="server" />
<asp:Label ID="lblValidationFailedHeader" runat="server" />
