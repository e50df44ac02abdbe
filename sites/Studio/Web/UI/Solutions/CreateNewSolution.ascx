<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Solutions.CreateNewSolution, SelleZo.Sequence.Design" %>
<asp:ListBox ID="solutionTypesList" runat="server" AutoPostBack="true" OnSelectedIndexChanged="OnSolutionTypesListSelectedIndexChanged" />
<asp:Label ID="NameSolutionType" runat="server" />
<asp:Label ID="DescriptionSolutionType" runat="server" />
<asp:TextBox ID="NameTextBox" runat="server" />
<asp:RegularExpressionValidator ID="Regularexpressionvalidator1" ControlToValidate="NameTextBox" runat="server" />
<asp:CustomValidator ID="UniqueSolutionNameValidator" runat="server" ControlToValidate="NameTextBox" ErrorMessage="A solution of this name exists." OnServerValidate="OnUniqueSolutionNameValidatorValidate" />
<asp:CheckBox ID="openWizardChk" runat="server" />
