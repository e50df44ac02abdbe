<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Solutions.SolutionDetails, SelleZo.Sequence.Design" %>
<asp:TextBox ID="NameTextBox" runat="server" />
<asp:RegularExpressionValidator ID="Regularexpressionvalidator1" ControlToValidate="NameTextBox" runat="server" />
<asp:CustomValidator ID="UniqueSolutionNameValidator" runat="server" ControlToValidate="NameTextBox" ErrorMessage="A solution of this name exists." OnServerValidate="OnUniqueSolutionNameValidatorValidate" />
<asp:TextBox ID="AliasTextBox" runat="server" />
<asp:TextBox ID="DescriptionTextBox" runat="server" />
