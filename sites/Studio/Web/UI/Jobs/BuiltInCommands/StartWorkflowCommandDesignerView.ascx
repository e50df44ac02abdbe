<%@ Control Language="C#" Inherits="SelleZo.Sequence.Jobs.BuiltInCommands.Design.Web.UI.StartWorkflowCommandDesignerView, SelleZo.Sequence.Jobs.BuiltInCommands.Design" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<asp:CustomValidator ID="WorkflowSpacesCustomValidator" runat="server" OnServerValidate="WorkflowSpacesCustomValidator_ServerValidate" />
<sf:ComboBox ID="WorkflowSpacesComboBox" runat="server" EnableLoadOnDemand="true" ItemsPerRequest="10" DataTextField="Alias" DataValueField="Id" OnItemsRequested="WorkflowSpacesComboBox_ItemsRequested" />
