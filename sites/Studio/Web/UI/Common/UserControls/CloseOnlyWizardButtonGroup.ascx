<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Common.UserControls.CloseOnlyWizardButtonGroup, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<sd:WizardButtonGroup ID="CloseOnlyButtonGroup" runat="server" />
<sd:WizardButton ID="CloseButton" runat="server" />
