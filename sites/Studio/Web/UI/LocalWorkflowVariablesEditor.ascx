<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.LocalWorkflowVariablesEditor, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<asp:HiddenField ID="VariablesHiddenField" runat="server" />
<sd:GridView ID="grdWorkflowVariables" runat="server" />
<asp:Label ID="lblAddNewVariable" runat="server" />
<asp:LinkButton ID="lnkAddNewVariable" runat="server" />
