<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.CodeEditor.CodeEditorControl, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="codeedit10" Namespace="SelleZo.Sequence.Design.Web.UI.CodeEditor" Assembly="SelleZo.Sequence.Design" %>
<codeedit10:CodeTextBox ID="RuleConditionEditor" runat="server" />
