<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Activities.Data.DataDeleteActivityDetails, SelleZo.Sequence.Design" %>
<asp:TextBox ID="TargetQueryTextBox" runat="server" />
<asp:CustomValidator ID="TargetQueryCustomValidator" ControlToValidate="TargetQueryTextBox" OnServerValidate="OnTargetQueryCustomValidatorServerValidate" runat="server" />
<asp:RequiredFieldValidator ID="TargetQueryRequiredValidator" ControlToValidate="TargetQueryTextBox" runat="server" />
<asp:Button ID="TargetQueryExpressionButton" runat="server" />
