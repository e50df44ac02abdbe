<%@ Control Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.QuickSearchFieldsWizardUserControl, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="expressi10" Namespace="SelleZo.Sequence.Design.Web.UI.Expressions" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="wizard11" Namespace="SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard" Assembly="SelleZo.Sequence.Studio" %>
<asp:ScriptManager ID="ScriptManager2" runat="server" />
<asp:Repeater ID="expFields" runat="server"><ItemTemplate><asp:TextBox ID="txtCaption" runat="server" /><asp:TextBox ID="txtField" runat="server" /></ItemTemplate></asp:Repeater>
<expressi10:ExpressionTreeView ID="WfExpTreeView" runat="server" OnPopulating="OnWfExpTreeViewPopulating" OnRetrieveRuntime="OnWfExpTreeViewRetrieveRuntime" />
<wizard11:PostBackEventHandlerUpdatePanel ID="PostBackEventHandlerUpdatePanel1" runat="server" />
