<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.LocalWorkflowVariablesEditor, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<sd:GridView ID="grdWorkflowVariables" runat="server"><Columns><asp:TemplateField><ItemTemplate><asp:TextBox ID="txtVariableSource" runat="server" /><asp:TextBox ID="txtVariableCaption" runat="server" /><asp:TextBox ID="txtVariableAlias" runat="server" /><rad:RadNumericTextBox ID="txtStringLength" runat="server" /><asp:Button ID="btnEdit" runat="server" /><asp:ImageButton ID="btnDelete" runat="server" /><asp:CheckBox ID="chkIsVariableVisible" runat="server" /><asp:CheckBox ID="chkUseMaxLength" runat="server" /><asp:DropDownList ID="ddlVaiableTypes" runat="server" /><asp:CustomValidator ID="StringSizeRequired" runat="server" /></ItemTemplate></asp:TemplateField></Columns></sd:GridView>
<asp:HiddenField ID="VariablesHiddenField" runat="server" />
<asp:Label ID="lblAddNewVariable" runat="server" />
<asp:LinkButton ID="lnkAddNewVariable" runat="server" />
