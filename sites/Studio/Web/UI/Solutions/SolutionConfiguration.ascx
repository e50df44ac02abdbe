<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Solutions.SolutionConfiguration, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<sd:WizardForm ID="WizardForm" runat="server" />
