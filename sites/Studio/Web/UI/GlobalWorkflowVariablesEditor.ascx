<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.GlobalWorkflowVariablesEditor, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<%@ Register TagPrefix="sx" Namespace="SelleZo.Sequence.Web.UI" Assembly="SelleZo.Sequence.Extensions" %>
<sd:GridView ID="grdWorkflowVariables" runat="server"><Columns><asp:TemplateField><ItemTemplate><asp:TextBox ID="txtVariableSource" runat="server" /><asp:Label ID="lblType" runat="server" /><asp:HiddenField ID="hfType" runat="server" /><sf:ComboBox ID="cmbGlobalWorkflowVariables" runat="server" /><asp:Button ID="btnEdit" runat="server" /><asp:ImageButton ID="btnDelete" runat="server" /><asp:CheckBox ID="chkIsVariableVisible" runat="server" /><asp:HiddenField ID="hfAlias" runat="server" /><asp:HiddenField ID="hfSize" runat="server" /><asp:Label ID="lblSize" runat="server" /><asp:CheckBox ID="chkUseMaxLength" runat="server" /></ItemTemplate></asp:TemplateField></Columns></sd:GridView>
<sx:DataManagerControl ID="dmDataManager" runat="server" />
<asp:Label ID="lblAddNewVariable" runat="server" />
<asp:LinkButton ID="lnkAddNewVariable" runat="server" />
