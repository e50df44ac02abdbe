<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.WorkflowVariablesEditor, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="GlobalWorkflowVariablesEditor" Src="~/Web/UI/GlobalWorkflowVariablesEditor.ascx" %>
<%@ Register TagPrefix="uc" TagName="LocalWorkflowVariablesEditor" Src="~/Web/UI/LocalWorkflowVariablesEditor.ascx" %>
<sd:TabStrip ID="Tabs" runat="server">
<sd:TabStripItem ID="localTab" runat="server" Text="Local" />
<sd:TabStripItem ID="globalTab" runat="server" Text="Global" />
</sd:TabStrip>
<asp:MultiView ID="VariablesView" runat="server">
<asp:View ID="LocalVariablesView" runat="server"><uc:LocalWorkflowVariablesEditor ID="LocalWorkflowVariablesEditor" runat="server" /></asp:View>
<asp:View ID="GlobalVariablesView" runat="server"><uc:GlobalWorkflowVariablesEditor ID="GlobalWorkflowVariablesEditor" runat="server" /></asp:View>
</asp:MultiView>
<asp:HiddenField ID="VariablesHiddenField" runat="server" />
<asp:CustomValidator ID="UniqueCaptionCustomValidator" runat="server" ValidationGroup="OK" ErrorMessage="Each variable needs a name of its own." OnServerValidate="OnUniqueCaptionServerValidate" />
<asp:CustomValidator ID="GlobalVariableDefinitionCustomValidator" runat="server" ValidationGroup="OK" OnServerValidate="OnGlobalVariableDefinitionServerValidate" />
