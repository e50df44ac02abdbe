<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Security.Controls.GroupPicker, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="obs12" Namespace="SelleZo.Sequence.Design.Web.UI.Obs" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<obs12:ObsGroupPicker ID="GroupSearchTextBox" runat="server" />
<asp:UpdatePanel ID="updatePanel" runat="server" />
<sf:Grid ID="GroupGrid" runat="server" />
