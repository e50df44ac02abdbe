<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.WorkflowVariablesEditor, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="GlobalWorkflowVariablesEditor" Src="~/Web/UI/GlobalWorkflowVariablesEditor.ascx" %>
<%@ Register TagPrefix="uc" TagName="LocalWorkflowVariablesEditor" Src="~/Web/UI/LocalWorkflowVariablesEditor.ascx" %>
<asp:MultiView ID="VariablesView" runat="server">
<asp:View ID="LocalVariablesView" runat="server" />
<asp:View ID="GlobalVariablesView" runat="server" />
</asp:MultiView>
<sd:TabStrip ID="Tabs" runat="server">
<sd:TabStripItem ID="localTab" runat="server" />
<sd:TabStripItem ID="globalTab" runat="server" />
</sd:TabStrip>
<asp:HiddenField ID="VariablesHiddenField" runat="server" />
<uc:LocalWorkflowVariablesEditor ID="LocalWorkflowVariablesEditor" runat="server" />
<uc:GlobalWorkflowVariablesEditor ID="GlobalWorkflowVariablesEditor" runat="server" />
<asp:CustomValidator ID="UniqueCaptionCustomValidator" runat="server" />
<asp:CustomValidator ID="GlobalVariableDefinitionCustomValidator" runat="server" />
