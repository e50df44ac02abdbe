<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Activities.WebServiceListener.WebServiceFaultActivityWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="expressi9" Namespace="SelleZo.Sequence.Design.Web.UI.Expressions" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<sd:WizardForm ID="WizardForm" runat="server">
<sd:WizardTemplatedPage ID="ActivityDetailsPage" runat="server" />
<sd:WizardTemplatedPage ID="MethodBindingPage" runat="server"><ContentTemplate><asp:DropDownList ID="InputActivityDropDownList" runat="server" /><asp:TextBox ID="FaultStringTextBox" runat="server" /><asp:Button ID="FaultStringButton" runat="server" /><expressi9:ExpressionTextBoxValidator ID="FaultStringTextBoxValidator" runat="server" ControlToValidate="FaultStringTextBox" /></ContentTemplate></sd:WizardTemplatedPage>
</sd:WizardForm>
<asp:UpdateProgress ID="UpdateProgress1" runat="server" />
