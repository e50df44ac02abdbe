<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.GlobalWorkflowVariablesEditor, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<%@ Register TagPrefix="sx" Namespace="SelleZo.Sequence.Web.UI" Assembly="SelleZo.Sequence.Extensions" %>
<sx:DataManagerControl ID="dmDataManager" runat="server" OnDataContextManagerCreating="OnDataContextManagerCreating" />
<sd:GridView ID="grdWorkflowVariables" runat="server" AutoGenerateColumns="false" OnRowDataBound="grdWorkflowVariables_RowDataBound" OnRowCommand="grdWorkflowVariables_RowCommand"><Columns>
<asp:TemplateField HeaderText="Name"><ItemTemplate><sf:ComboBox ID="cmbGlobalWorkflowVariables" runat="server" EnableLoadOnDemand="true" OnItemsRequested="OnGlobalWorkflowVariablesItemsRequested" /><asp:HiddenField ID="hfAlias" runat="server" /><asp:CustomValidator ID="VariableCaptionCustomValidator" runat="server" ControlToValidate="cmbGlobalWorkflowVariables" ValidateEmptyText="true" ValidationGroup="OK" ErrorMessage="Select a global variable." OnServerValidate="OnVariableCaptionServerValidate" /><asp:CustomValidator ID="GlobalVariableDefinitionCustomValidator" runat="server" ControlToValidate="cmbGlobalWorkflowVariables" ValidationGroup="OK" ErrorMessage="The global variable is not defined." OnServerValidate="OnGlobalVariableDefinitionServerValidate" /></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="Type"><ItemTemplate><asp:Label ID="lblType" runat="server" /><asp:HiddenField ID="hfType" runat="server" /></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="Length"><ItemTemplate><asp:Label ID="lblSize" runat="server" /><asp:HiddenField ID="hfSize" runat="server" /><asp:CheckBox ID="chkUseMaxLength" runat="server" Text="Use Max. Length" Enabled="false" /></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="Source"><ItemTemplate><asp:TextBox ID="txtVariableSource" runat="server" /><asp:Button ID="btnEdit" runat="server" Text="..." /><asp:CustomValidator ID="VariableTypeCustomValidator" runat="server" ValidationGroup="OK" OnServerValidate="OnVariableTypeServerValidate" /></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="Visible"><ItemTemplate><asp:CheckBox ID="chkIsVariableVisible" runat="server" /></ItemTemplate></asp:TemplateField>
<asp:TemplateField><ItemTemplate><asp:ImageButton ID="btnDelete" runat="server" CommandName="DeleteVariable" AlternateText="Delete" CausesValidation="false" /></ItemTemplate></asp:TemplateField>
</Columns></sd:GridView>
<asp:Label ID="lblAddNewVariable" runat="server" />
<asp:LinkButton ID="lnkAddNewVariable" runat="server" Text="Add variable" ValidationGroup="OK" OnClick="lnkAddNewVariable_Click" />
