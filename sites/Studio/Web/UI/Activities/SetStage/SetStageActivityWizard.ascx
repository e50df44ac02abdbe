<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Activities.SetStage.SetStageActivityWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="ActivityDetailsPage" runat="server" />
<sd:WizardTemplatedPage ID="StageSettingsPage" runat="server"><ContentTemplate><sf:ComboBox ID="cmbStages" runat="server" /><asp:RadioButton ID="rbSetFromList" runat="server" /><asp:RadioButton ID="rbSetDynamicStage" runat="server" /><asp:TextBox ID="txtStageExpression" runat="server" /><asp:RequiredFieldValidator ID="rfvStages" ControlToValidate="cmbStages" runat="server" /><asp:RequiredFieldValidator ID="rfvStageExpression" ControlToValidate="txtStageExpression" runat="server" /><asp:CustomValidator ID="cvStage" ErrorMessage="The stage is not a stage of the workflow." OnServerValidate="cvStage_ServerValidate" runat="server" /><asp:Button ID="btnStageExpression" runat="server" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
