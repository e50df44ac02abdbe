<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.CodeEditor.CodeEditorControl, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="codeedit11" Namespace="SelleZo.Sequence.Design.Web.UI.CodeEditor" Assembly="SelleZo.Sequence.Design" %>
<codeedit11:CodeTextBox ID="RuleConditionEditor" runat="server" />
