<%@ Control Language="C#" Inherits="SelleZo.Sequence.HotOperations.Design.Web.UI.Activities.DynamicTask.DynamicTaskActivityDetails, SelleZo.Sequence.HotOperations.Design" %>
<asp:Label ID="SubjectLabel" runat="server" />
<asp:TextBox ID="SubjectTextBox" runat="server" />
<asp:Button ID="SubjectExpressionButton" runat="server" />
<asp:RequiredFieldValidator ID="subjectRequired" ControlToValidate="SubjectTextBox" runat="server" />
<asp:Label ID="DueDateLabel" runat="server" />
<asp:RequiredFieldValidator ID="dueDateRequired" ControlToValidate="DueDateTextBox" runat="server" />
<asp:TextBox ID="DueDateTextBox" runat="server" />
<asp:Button ID="DueDateExpressionButton" runat="server" />
<asp:Label ID="TimeUnitLabel" runat="server" />
<asp:DropDownList ID="TimeUnitDropDown" runat="server" />
<asp:Label ID="EffortLabel" runat="server" />
<asp:Label ID="EffortLabelExplain" runat="server" />
<asp:TextBox ID="EffortTextBox" runat="server" />
<asp:Button ID="EffortExpressionButton" runat="server" />
<asp:Label ID="reqLabel" runat="server" />
