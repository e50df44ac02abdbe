<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Stages.WorkflowStagesList, SelleZo.Sequence.Design" %>
<asp:UpdatePanel ID="UpdatePanel1" runat="server" />
<asp:HiddenField ID="NewStagesSetField" runat="server" />
<asp:ListBox ID="StagesList" runat="server" />
<asp:Button ID="AddButton" runat="server" />
<asp:Button ID="EditButton" runat="server" />
<asp:Button ID="RemoveButton" runat="server" />
<asp:CheckBox ID="uiVisible" runat="server" />
