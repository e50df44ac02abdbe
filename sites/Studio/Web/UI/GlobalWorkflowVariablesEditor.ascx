<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.GlobalWorkflowVariablesEditor, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sx" Namespace="SelleZo.Sequence.Web.UI" Assembly="SelleZo.Sequence.Extensions" %>
<sx:DataManagerControl ID="dmDataManager" runat="server" />
<sd:GridView ID="grdWorkflowVariables" runat="server" />
<asp:Label ID="lblAddNewVariable" runat="server" />
<asp:LinkButton ID="lnkAddNewVariable" runat="server" />
