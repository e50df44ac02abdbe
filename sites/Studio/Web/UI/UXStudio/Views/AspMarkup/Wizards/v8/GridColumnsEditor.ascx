<%@ Control Language="C#" Inherits="SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.v8.GridColumnsEditor, SelleZo.Sequence.UXStudio" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<asp:ListBox ID="lstAvailableColumns" runat="server" />
<asp:ImageButton ID="ibtnAdd" runat="server" />
<asp:ListBox ID="lstSelectedColumns" runat="server" />
<asp:Button ID="btnSelectedColumnChanged" runat="server" />
<asp:ImageButton ID="ibtnMoveUp" runat="server" />
<asp:ImageButton ID="ibtnMoveDown" runat="server" />
<asp:ImageButton ID="ibtnDelete" runat="server" />
<sd:PropertyGrid ID="propertyGrid" runat="server" />
<asp:Button ID="btnConvertToTemplate" runat="server" />
